using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RENSAREN.VALMELOR.LookingGlass {
    /// <summary>
    /// One type in a signature: a primitive, class or type variable, with array dimension, wildcard
    /// ancestry and nested template arguments. Instances made with MakeConstant ignore every
    /// setter.
    /// </summary>
    public class SignatureType {

      #region Constants
      /// <summary>
      /// Shared read-only instances that ParseExternal hands out for primitives and plain
      /// java.lang.Object; changing one would change every signature that uses it, which is why
      /// their setters do nothing.
      /// </summary>
      public readonly static SignatureType OBJECT = new SignatureType(DescriptorCode.OBJECT, "java.lang.Object" ).MakeConstant();
      public readonly static SignatureType BYTE   = new SignatureType(DescriptorCode.BYTE, "byte" ).MakeConstant();
      public readonly static SignatureType SHORT  = new SignatureType(DescriptorCode.SHORT, "short" ).MakeConstant();
      public readonly static SignatureType CHAR   = new SignatureType(DescriptorCode.CHAR, "char" ).MakeConstant();
      public readonly static SignatureType INTEGER= new SignatureType(DescriptorCode.INTEGER, "int" ).MakeConstant();
      public readonly static SignatureType LONG   = new SignatureType(DescriptorCode.LONG, "long" ).MakeConstant();
      public readonly static SignatureType BOOLEAN= new SignatureType(DescriptorCode.BOOLEAN, "boolean" ).MakeConstant();
      public readonly static SignatureType VOID   = new SignatureType(DescriptorCode.VOID, "void" ).MakeConstant();
      public readonly static SignatureType FLOAT  = new SignatureType(DescriptorCode.FLOAT, "float" ).MakeConstant();
      public readonly static SignatureType DOUBLE = new SignatureType(DescriptorCode.DOUBLE, "double" ).MakeConstant();

      #endregion

      #region Nested Enumerations
      public enum AncestryModifier{
        /// <summary>
        /// The numbers are tested by ToString and by the parser check against 0, which means no
        /// wildcard.
        /// </summary>
        None          = 0, 
        Superclass    = 1,
        Extends       = 2
      }
      #endregion

      #region Fields
      // These should be backing variables for property acquisition
      // When used as constants, the functionality of the properties should be disabled...
      private bool              isconst;
      private int               dimension;
      private AncestryModifier  ancestry;
      /// <summary>
      /// internalName starts in step with name and is only changed together with it through the
      /// Name and InternalName setters.
      /// </summary>
      private char              typeCode       = 'L';
      private string            name           = "java.lang.Object";
      private string            internalName   = "java/lang/Object";
      private IList<SignatureType> templateTypes = new List<SignatureType>();
      #endregion

      #region Constructors
      /// <summary>
      /// Initializes a new instance of the <see cref="SignatureType"/> class.
      /// </summary>
      public SignatureType() {
        Clear();
      }

      public SignatureType( string definition ){
        InternalFormatSignatureParser.ParseSignatureType( definition, this );
      }

      [Obsolete("This constructor is deprecated. Use the constructor that takes a DescriptorCode enum instead.")]
      public SignatureType( char descriptorTypeChar ,string name ){
        DescriptorCode = (DescriptorCode)descriptorTypeChar;
        Name = name;
        Ancestry = AncestryModifier.None;
        TemplateTypes = new List<SignatureType>();
        Dimension = 0;
      }
      /// <summary>
      /// Initializes a new instance of the <see cref="SignatureType"/> class.
      /// </summary>
      /// <param name="descriptorCode">Descriptor code.</param>
      /// <param name="name">Name.</param>
      public SignatureType(DescriptorCode descriptorCode ,string name ){
        DescriptorCode = descriptorCode;
        Name = name;
        Ancestry = AncestryModifier.None;
        TemplateTypes = new List<SignatureType>();
        Dimension = 0;
      }
      #endregion

      #region Public Functions

      /// <summary>
      /// Clears this instance.
      /// </summary>
      public void Clear(){
        if( !isconst ) {
          DescriptorCode = DescriptorCode.OBJECT;
          Ancestry = AncestryModifier.None;
          Name = "java.lang.Object";
          TemplateTypes = new List<SignatureType>();
          Dimension = 0;
        }
      }

      public void InternalFormatParse( string definition ) {
        InternalFormatSignatureParser.ParseSignatureType( definition, this );
      }

      /// <summary>
      /// Returns a shared constant for primitives and plain java.lang.Object instead of the new
      /// instance, so callers must not expect to change the result. An array, a wildcard and a
      /// type with arguments keep their own instance, since the constants have none of these.
      /// </summary>
      public static SignatureType ParseExternal( string definition ) {
        SignatureType rtType = new SignatureType();
        rtType.InternalFormatParse( definition );
        if( rtType.Dimension > 0 || rtType.Ancestry != AncestryModifier.None || rtType.TemplateTypes.Count > 0 ) {
          return rtType;
        }
        switch( rtType.DescriptorCode ) {
          case DescriptorCode.OBJECT:
            if( rtType.Name.Equals( "java.lang.Object" ) ) {
              rtType = SignatureType.OBJECT;
            }
            break;
          case DescriptorCode.BYTE:
            rtType = SignatureType.BYTE;
            break;
          case DescriptorCode.SHORT:
            rtType = SignatureType.SHORT;
            break;
          case DescriptorCode.INTEGER:
            rtType = SignatureType.INTEGER;
            break;
          case DescriptorCode.LONG:
            rtType = SignatureType.LONG;
            break;
          case DescriptorCode.CHAR:
            rtType = SignatureType.CHAR;
            break;
          case DescriptorCode.FLOAT:
            rtType = SignatureType.FLOAT;
            break;
          case DescriptorCode.DOUBLE:
            rtType = SignatureType.DOUBLE;
            break;
          case DescriptorCode.BOOLEAN:
            rtType = SignatureType.BOOLEAN;
            break;
          case DescriptorCode.VOID:
            rtType = SignatureType.VOID;
            break;
            
        }
        return rtType;
      }

      /// <summary>
      /// Internal form: ancestry sign, one '[' per dimension, the type code, then for objects and
      /// type variables the internal name, any "&lt;...&gt;" arguments and a closing ';'. Example:
      /// a two-dimension String array gives "[[Ljava/lang/String;".
      /// </summary>
      public override string ToString() {
        StringBuilder sb = new StringBuilder();
        // prefix part of binary name generation
        if( Ancestry == AncestryModifier.Superclass ) {
          sb.Append( '-' );
        }
        if (  Ancestry == AncestryModifier.Extends ) {
          sb.Append( '+' );
        }
        for( int i=0; i<Dimension; i++ ) {
          sb.Append( '[' );
        }
        sb.Append( (char)DescriptorCode );
        
        // Time to get the name
        switch( DescriptorCode ) {
          case DescriptorCode.OBJECT:
          case DescriptorCode.TYPEVAR:
            //Binary name gen; the internal name keeps the '.' before an inner class of a generic class
            sb.Append( InternalName );
            if( TemplateTypes != null && TemplateTypes.Count > 0 ) {
              sb.Append( '<' );
              foreach (var item in TemplateTypes) {
                sb.Append( item.Representation );
              }
              sb.Append( '>' );
            }//end if
            // end class name, terminate signature
            sb.Append( ';' );
            break;        
        }//end switch DescriptorCode

        return sb.ToString();
      }//end ToString()
      #endregion

      #region Public Properties
      /// <summary>
      /// Source form: "? extends" or "? super", the name, "&lt;a, b&gt;" arguments, then "[]" per
      /// dimension. Example: Extends List with argument String gives "? extends
      /// java.util.List&lt;java.lang.String&gt;".
      /// </summary>
      public string SourceView {
        get {
          StringBuilder sb = new StringBuilder();

          if( Ancestry == AncestryModifier.Extends ) {
            sb.Append( "? extends " );
          }
          else if( Ancestry == AncestryModifier.Superclass ) {
            sb.Append( "? super " );
          }
          
          // An inner class of a generic class keeps its outer type's arguments in its name; the
          // outer type is given in source form too.
          int outerEnd = InternalName.LastIndexOf( ">." );
          if( outerEnd >= 0 ) {
            sb.Append( new SignatureType( "L" + InternalName.Substring( 0, outerEnd + 1 ) + ";" ).SourceView );
            sb.Append( InternalName.Substring( outerEnd + 1 ) );
          }
          else {
            sb.Append( Name );
          }

          if( TemplateTypes != null && TemplateTypes.Count > 0 ) {
            sb.Append( "<" );
            var first = true;
            foreach (var item in TemplateTypes) {
              if( !first ) {
                sb.Append( ", " );
              }
              sb.Append( item.SourceView );
              first = false;
            }
            sb.Append( ">" );
          }
          for( int i=0; i<Dimension; i++ ) {
            sb.Append( "[]" );
          }

          return sb.ToString();
        }//end get   
      }

      /// <summary>
      /// Gets or sets the type declaration string name.
      /// </summary>
      /// <value>
      /// The name.
      /// </value>
      /// <remarks>Displayed in external format - ie: java.lang.String</remarks>
      public string Name {
        get {
          return name;
        }
        // Every change to the name also resets internalName from it, so both forms always match.
        set {
          if( isconst ) return;

          name = value;
          internalName = GlassUtils.InternalClassName( value );
        }
      }
      public string InternalName {
        get {
          return internalName;
        }
        set {
          if( isconst ) return;

          internalName = value;
          name = GlassUtils.ExternalClassName( value );
        }
      }
      /// <summary>
      /// Gets or sets the type ancestry tag character(s).
      /// 
      /// The character(s) which are used as contextual type modifiers.
      /// </summary>
      /// <value>
      /// The type ancestry tag.
      /// </value>
      public AncestryModifier Ancestry {
        get {
          return ancestry;
        }
        set {
          if( isconst ) return;

          ancestry = value;
        }
      }
      /// <summary>
      /// Gets or sets the signature type list, ie template parameters
      /// 
      /// </summary>
      /// <value>
      /// The types.
      /// </value>
      public IList<SignatureType> TemplateTypes {
        get {
          // A constant gives out a read-only view so its shared argument list cannot be changed
          // through this getter.
          if( isconst ) return ((List<SignatureType>)templateTypes).AsReadOnly();
          return templateTypes;
        }
        set {
          if( isconst ) return;

          templateTypes = value;
        }
      }
      
      /// <summary>
      /// Gets or sets the dimension.
      /// 
      /// The dimension of an array type, zero if not an array.
      /// </summary>
      /// <value>
      /// The dimension.
      /// </value>
      public int Dimension { 
        get{
          return dimension;
        }
        set{
          if( isconst ) return;

          dimension = value;
        }
      }
      /// <summary>
      /// Gets or sets the type code.
      /// 
      /// This is the character identifier bytecode signature type id
      /// </summary>
      /// <value>
      /// The type code.
      /// </value>
      public DescriptorCode DescriptorCode {
        get{
          return (DescriptorCode)typeCode;
        }
        set{
          if( isconst ) return;

          // Zero is rejected because a signature type must have a real type code.
          if( value == DescriptorCode.NONE ) {
            throw new GlassException( "DescriptorCode.NONE is not a valid value for a signature type.");
          }
          typeCode = (char)value;
        }
      }

      [Obsolete("This property is deprecated. Use the DescriptorCode property instead.")]
      public char DescriptorCodeCharacter {
        get {
          return typeCode;
        }
        set {
          if( isconst ) return;

          typeCode = value;
        }
      }
        
      /// <summary>
      /// Gets the bytecode signature type declaration string
      /// </summary>
      /// <value>The type declaration.</value>
      public string Representation {
        get {
          return ToString();
        }
        set {
          if( isconst ) return;

          InternalFormatParse( value );
        }
      }
      #endregion
      #region Private Functions
      /// <summary>
      /// Used only when the constants are created; there is no way to turn this back off.
      /// </summary>
      private SignatureType MakeConstant(){
        isconst = true;
        return this;
      }
      #endregion
    }
}
