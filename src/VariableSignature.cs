/*
 * Wraps a single access type for a variable. InternalFormatSignatureParser.ParseVariableSignature
 * parses it from internal form, replacing accessType and setting active, and ToString or
 * SourceView write it back out only while active.
 */
using System.Linq;
using System.Text;

namespace RENSAREN.VALMELOR.LookingGlass {
    public class VariableSignature : ISignature {
      #region Fields
      internal bool active;
      /// <summary>
      /// May hold a shared constant from SignatureType.ParseExternal, such as SignatureType.INTEGER
      /// for "I"; Clear then leaves it unchanged, since constants ignore their setters.
      /// </summary>
      internal SignatureType accessType;
      #endregion
      #region Constructors
      /// <summary>
      /// Initializes a new instance of the <see cref="VariableSignature"/> class.
      /// </summary>
      public VariableSignature() {
        active = false;
        accessType = new SignatureType();
      }
      public VariableSignature( string definition ) {
        // Created before parsing so that Clear, which null or empty input triggers, has a type to
        // reset.
        accessType = new SignatureType();
        InternalFormatParse( definition );
      }
      #endregion

      #region Public Functions

      public void InternalFormatParse( string definition ) {
        InternalFormatSignatureParser.ParseVariableSignature( definition, this );
      }
      public void SourceViewFormatParse( string sourceView ) {
        SourceViewSignatureParser.ParseVariableSignature( sourceView, this );
      }

      /// <summary>
      /// Clears the access type and sets active to false.
      /// </summary>
      public void Clear() {
        active = false;
        if( accessType != null ) {
          accessType.Clear();
        }
      }
      /// <summary>
      /// Returns the internal format representation of this variable signature.
      /// </summary>
      /// <returns>The internal format representation, or an empty string if not active.</returns>
      public override string ToString() {
        StringBuilder sb = new StringBuilder();

        if( Active ) {
          // The AccessType setter accepts null, and an active null type is written as "V".
          if( AccessType == null ) {
            sb.Append( "V" );
          }
          else {
            sb.Append( AccessType.ToString() );
          }
        }

        return sb.ToString();
      }



      #endregion

      #region Public Properties
      public SignatureType AccessType {
        get {
          return accessType;
        }
        set {
          accessType = value;
          active = true;
        }
      }
      public bool Active {
        get {
          return active;
        }
        // As in MethodSignature, false clears first; true alone keeps whatever type is held, so a
        // fresh signature then writes its java.lang.Object type.
        set {
          if( !value ) {
            Clear();
          }
          active = value;
        }
      }
      public string Representation {
        get {
          return ToString();
        }
        set {
          InternalFormatParse( value );
        }
      }
      public string SourceView {
        get {
          string rtval = string.Empty;
          // Empty when inactive or when the type was set to null.
          if( Active && accessType != null ) {
            rtval = accessType.SourceView;
          }
          return rtval;
        }
      }
      #endregion
    }
}
