namespace RENSAREN.VALMELOR.LookingGlass {
    /// <summary>
    /// Holds a field's type in expandedType; the internal form and source view come only from that
    /// type, and both are empty when inactive.
    /// </summary>
    public class FieldSignature : ISignature {

      #region Field Members
      internal bool active;
      internal SignatureType expandedType = new SignatureType();
      #endregion

      #region Constructors
      /// <summary>
      /// Initializes a new instance of the <see cref="FieldSignature"/> class
      /// </summary>
      public FieldSignature() {
        Clear();
      }
      public FieldSignature( string definition ) {
        Clear();
        InternalFormatSignatureParser.ParseFieldSignature( definition, this );
      }
      #endregion



      #region Public Functions
      /// <summary>
      /// Resets the expanded type to a type variable named T
      /// </summary>
      public void Clear() {
        expandedType.Clear();
        expandedType.DescriptorCode = DescriptorCode.TYPEVAR;
        expandedType.Name = "T";
      }
      public void InternalFormatParse( string definition ) {
        InternalFormatSignatureParser.ParseFieldSignature( definition, this );
      }
      public void SourceViewFormatParse( string sourceView ) {
        SourceViewSignatureParser.ParseFieldSignature( sourceView, this );
      }

      /// <summary>
      /// Returns the internal format representation of this field signature.
      /// </summary>
      /// <returns>The internal format representation, or an empty string if not active.</returns>
      public override string ToString() {
        string rtval = null;
        if( Active ) {
          rtval = expandedType.ToString();
        }
        else {
          rtval = string.Empty;
        }
        return rtval;
      }// end ToString
        #endregion

      #region Public Properties

      /// <summary>
      /// Gets or sets a value indicating whether this <see cref="RENSAREN.VALMELOR.LookingGlass.FieldSignature"/> is active.
      /// </summary>
      /// <value>
      /// <c>true</c> if active; otherwise, <c>false</c>.
      /// </value>
      public bool Active {
        get {
          return active;
        }
        set {
          active = value;

          // Setting false also resets the type, so turning the signature back on gives the "T"
          // type variable, not the old type.
          if( !active ) {
            Clear();
          }
        }//end set
      }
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
        set {
          InternalFormatParse( value );
        }
      }
      public string SourceView {
        get {
          string rtval = string.Empty;
          if( Active ) {
            rtval = expandedType.SourceView;
          }
          return rtval;
        }
      }
    }
      #endregion
}
