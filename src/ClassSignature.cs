using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RENSAREN.VALMELOR.LookingGlass {
    /// <summary>
    /// This class hopes to parse and produce generic type class signature companion attributes. This
    /// pertains to a class signature attribute, whether in reference to the actual class decleration
    /// or the class declerations graph, including super classes.
    /// 
    /// Generic type signature production/stream/attributes/parsing success is a matter of implementing
    /// both this and a specific format's handling of a generic signature type representation
    /// 
    /// </summary>
    public class ClassSignature : ISignature {
      /// <summary>
      /// Internal so the parser can set the flag without the Active setter, which would clear the
      /// contents when it is set to false.
      /// </summary>
      internal bool active;

      #region Constructors
      public ClassSignature() {
        Clear();
      }
      public ClassSignature( string definition ) {
        // Clear comes first so the lists exist before the parser adds to them.
        Clear();
        InternalFormatSignatureParser.ParseClassSignature( definition, this );
      }
      #endregion

      #region Public Functions

      /// <summary>
      /// Resets to no formal parameters, a java.lang.Object superclass and no interfaces; the
      /// active flag is left unchanged.
      /// </summary>
      public void Clear() {
        FormalTypeParameters = new List<FormalTypeParameter>();
        SuperClass           = new SignatureType();
        SuperClass.Name      = "java.lang.Object";
        SuperInterfaces      = new List<SignatureType>();
      }
      /// <summary>
      /// Internals the format parse.
      /// 
      /// Parse an internal format definition
      /// 
      /// </summary>
      /// <param name="definition">
      /// Definition.
      /// </param>
      public void InternalFormatParse( string definition ) {
        InternalFormatSignatureParser.ParseClassSignature( definition, this );
      }
      /// <summary>
      /// Source views the format parse.
      /// 
      /// Parse a source view format definition
      /// 
      /// </summary>
      /// <param name="sourceView">
      /// Source view.
      /// </param>
      public void SourceViewFormatParse( string sourceView ) {
        SourceViewSignatureParser.ParseClassSignature( sourceView, this );
      }
      /// <summary>
      /// Adds the formal type parameter.
      /// 
      /// Add a formal type parameter to the current list of forml type parameters defined in this signature representation
      /// 
      /// </summary>
      /// <param name="oneFTypeParam">
      /// One FT ype parameter.
      /// </param>
      public void AddFormalTypeParameter( FormalTypeParameter oneFTypeParam ) {
        FormalTypeParameters.Add( oneFTypeParam );
      }
      /// <summary>
      /// Adds the super interface.
      /// 
      /// Add a signature type to the current list of super interface types
      /// 
      /// </summary>
      /// <param name="si">
      /// 
      /// </param>
      public void AddSuperInterface( SignatureType si ) {
        SuperInterfaces.Add( si );

      }
      /// <summary>
      /// Returns the internal format representation of this class signature.
      /// </summary>
      /// <returns>The internal format representation, or an empty string if not active.</returns>
      public override string ToString() {
        StringBuilder sb = new StringBuilder();

        if( !Active ) {
          return string.Empty;
        }

        //FormalTypeParameters
        if( FormalTypeParameters.Count > 0 ) {
          sb.Append( "<" );
          foreach (var item in FormalTypeParameters) {
            sb.Append( item.Representation );
          }
          sb.Append( ">" );
        }

        //SuperClass
        if( SuperClass != null ) {
          sb.Append( SuperClass.Representation );
        }

        //SuperInterfaces
        foreach (var item in SuperInterfaces) {
          sb.Append( item.Representation );
        }

        return sb.ToString();
      }

      #endregion

      #region Public Properties
      /// <summary>
      /// Gets or sets the representation.
      /// </summary>
      /// <value>
      /// The representation.
      /// </value>
      public string Representation {
        get {
          return ToString();
        }
        // Setting parses the value; a blank value makes the signature inactive.
        set {
          InternalFormatSignatureParser.ParseClassSignature( value, this );
        }
      }
      /// <summary>
      /// Gets or sets the formal type parameters.
      /// </summary>
      /// <value>
      /// The formal type parameters.
      /// </value>
      public List<FormalTypeParameter> FormalTypeParameters {
        get;
        set;
      }
      /// <summary>
      /// Gets or sets the super class.
      /// </summary>
      /// <value>
      /// The super class.
      /// </value>
      public SignatureType SuperClass {
        get;
        set;
      }
      /// <summary>
      /// Gets or sets the super interfaces.
      /// </summary>
      /// <value>
      /// The super interfaces.
      /// </value>
      public List<SignatureType> SuperInterfaces {
        get;
        set;
      }
      /// <summary>
      /// Gets or sets a value indicating whether this <see cref="RENSAREN.VALMELOR.LookingGlass.ClassSignature"/> is active.
      /// </summary>
      /// <value>
      /// <c>true</c> if active; otherwise, <c>false</c>.
      /// </value>
      public bool Active {
        get {
          return active;
        }
        // Setting false also clears all contents, so the old data is gone and setting true again
        // does not bring it back.
        set {
          active = value;

          if( !active ) {
            Clear();
          }
        }
      }
      /// <summary>
      /// Gets the source view.
      /// </summary>
      /// <value>
      /// The source view.
      /// </value>
      public string SourceView {
        get {
          string rtval = string.Empty;
          if( !Active ) {
            return rtval;
          }
          if( FormalTypeParameters != null && FormalTypeParameters.Count > 0 ) {
            StringBuilder sb = new StringBuilder();
            var first = true;
            sb.Append( "<" );
            foreach (var ft in FormalTypeParameters) {
              if( !first ) {
                sb.Append( ", " );
              }
              sb.Append( ft.SourceView );

              first = false;
            }
            sb.Append( ">" );
            rtval = sb.ToString();
          }

          return rtval;
        }
      }
      #endregion
    }
}
