/*
 * Holds a method's formal type parameters, parameter types, return type and exception types, and
 * writes them back out in internal form or as a short source view.
 * InternalFormatSignatureParser.ParseMethodSignature fills the internal fields directly after
 * calling Clear. Add, AddExceptionType and the ReturnType setter do the same work by hand, and
 * each marks the signature active, which ToString and SourceView need before they write anything.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RENSAREN.VALMELOR.LookingGlass {
    public class MethodSignature : ISignature {
      #region Members
      //need to keep track of arguments, and exception throws.
      private List<SignatureType> exList = new List<SignatureType>();
      internal bool active;
      /// <summary>
      /// Null stands for void: ToString writes "V" and SourceView writes "void" for it.
      /// </summary>
      internal SignatureType returnType;
      internal List<SignatureType> typesList = new List<SignatureType>();
      private List<FormalTypeParameter> formalList = new List<FormalTypeParameter>();
      #endregion
      #region Constructors
      /// <summary>
      /// Initializes a new instance of the <see cref="MethodSignature"/> class.
      /// </summary>
      public MethodSignature() {
        active = false;
      }

      /// <summary>
      /// No Clear is needed here, as the parser clears the lists itself, and on null or empty input
      /// leaves the signature inactive.
      /// </summary>
      public MethodSignature( string definition ) {
        InternalFormatParse( definition );
      }
      #endregion

      #region Public Functions
      public void InternalFormatParse( string definition ) {
        InternalFormatSignatureParser.ParseMethodSignature( definition, this );
      }
      public void SourceViewFormatParse( string sourceView ) {
        SourceViewSignatureParser.ParseMethodSignature( sourceView, this );
      }
      /// <summary>
      /// Adds a parameter type to this method.
      /// </summary>
      public void Add( SignatureType oneType ) {
        typesList.Add( oneType );
        active = true;
      }
      /// <summary>
      /// The string is taken as an object type's name and set through Name, so InternalName is
      /// derived from it by the Name setter.
      /// </summary>
      public void Add( string oneStrType ) {
        SignatureType st = new SignatureType( DescriptorCode.OBJECT, oneStrType );
        Add( st );
      }


      public void AddExceptionType( SignatureType oneExType ) {
        exList.Add( oneExType );
        active = true;
      }

      /// <summary>
      /// Clears this instance of all stored types.
      /// </summary>
      public void Clear() {
        // Resets every part and marks the signature inactive; the parser calls this before each
        // parse so nothing from an earlier definition stays.
        returnType = null;
        typesList.Clear();
        exList.Clear();
        formalList.Clear();
        active = false;
      }
      /// <summary>
      /// Returns the internal format representation of this method signature.
      /// </summary>
      /// <returns>The internal format representation, or an empty string if not active.</returns>
      public override string ToString() {
        StringBuilder sb = new StringBuilder();
        if( Active ) {
          if( formalList.Count > 0 ) {
            sb.Append( "<" );
            foreach (var item in formalList) {
              sb.Append( item.Representation );
            }
            sb.Append( ">" );
          }
          sb.Append("(");
          foreach (var item in typesList) {
            sb.Append(item.Representation);
          }
          sb.Append(")");
          // With no return type set, e.g. after Add(SignatureType.INTEGER) alone, the result is
          // "(I)V".
          if(ReturnType == null){
            sb.Append("V");
          }else{
            sb.Append(ReturnType.Representation);
          }
          
          // Each exception type is written after its own '^'.
          if(exList.Count > 0){
            foreach (var item in exList) {
              sb.Append("^");
              sb.Append(item.Representation);
            }
          } 
        }//end Active
        return sb.ToString();
      }
      #endregion

      #region Public Properties
      public SignatureType ReturnType {
        get {
          return returnType;
        }
        set {
          returnType = value;
          active = true;
        }
      }
      /// <summary>
      /// Hands out the list itself as read-only, so later Add calls show through an earlier
      /// reference.
      /// </summary>
      public IReadOnlyList<SignatureType> Types {
        get {
          return typesList;
        }
      }
      /// <summary>
      /// The method's own formal type parameters, e.g. T in "&lt;T:Ljava/lang/Object;&gt;(TT;)V".
      /// </summary>
      public List<FormalTypeParameter> FormalTypeParameters {
        // The list itself is returned; parsing clears and refills it in place, so a held reference
        // sees the new parameters.
        get {
          return formalList;
        }
      }
      public bool Active {
        get {
          return active;
        }
        // Setting false clears everything first; setting true adds nothing, so an empty active
        // signature writes "()V" and shows "() : void".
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
      /// <summary>
      /// Only parameter and return types appear, comma-separated, e.g. "(int, java.lang.String) :
      /// void"; formal type parameters and exceptions are left out.
      /// </summary>
      public string SourceView {
        get {
          StringBuilder sb = new StringBuilder();
          if( Active ) {
            var first = true;
            sb.Append( "(" );
            foreach (var item in typesList) {
              if( !first ) {
                sb.Append( ", " );
              }
              sb.Append( item.SourceView );
              first = false;
            }
            sb.Append( ") : " );
            if( ReturnType == null ) {
              sb.Append( "void" );
            }
            else {
              sb.Append( ReturnType.SourceView );
            }

          }
          return sb.ToString();
        }
      }
      #endregion
    }
}
