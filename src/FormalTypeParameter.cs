using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RENSAREN.VALMELOR.LookingGlass {
    /// <summary>
    /// One formal type parameter in internal form "Id:ClassBound:Interface...", for example
    /// "T:Ljava/lang/Object;:Ljava/lang/Comparable&lt;TT;&gt;;".
    /// </summary>
    public class FormalTypeParameter {
      #region Constructors
      /// <summary>
      /// Initializes a new instance of the <see cref="FormalTypeParameter"/> class.
      /// </summary>
      public FormalTypeParameter() {
        Id = "T";
        ClassBound = new SignatureType();
        InterfaceBound = new List<SignatureType>();
      }

      public FormalTypeParameter( string definition ) {
        Parse( definition );
      }
      #endregion

      #region Public Functions
      public void Parse( string definition ) {
        //split on : continue collection of string args         
        bool first = true;
        bool second = false;
        bool last = false;
        int i = 0;
        int anchor = 0;
        int substr_count = 0;
        string tempstr = null;
        StringBuilder sbtmp = new StringBuilder();
        List<string> accstr = new List<string>();
        SignatureType sttmpA = null;
        SignatureType sttmpB = null;
        // The class bound is reset to java.lang.Object before parsing, so a parameter without a
        // class bound renders that way.
        ClassBound = new SignatureType();
        ClassBound.DescriptorCode =DescriptorCode.OBJECT;
        ClassBound.Name = "java.lang.Object";

        if( InterfaceBound == null ) {
          InterfaceBound = new List<SignatureType>();
        }
        for (i = 0; i < definition.Length; i++)
        {
          // The final piece has no ':' after it, so the last character also ends a piece, and its
          // length gets one more to include that character.
          last = (i == definition.Length-1);          // we want the last argument as well
          // if we hit a colon, we should have our first substring....we do that here
          if( definition[i] == ':' || last) {
            substr_count = i - anchor;
            if(last) {
              substr_count++;
            }
            tempstr = definition.Substring( anchor, substr_count );
            // The text before the first ':' is the identifier; every later piece is a bound.
            if( first ) {
              Id = tempstr;
              first = false;
              second = true;
            }
            else if( second ) {                          // if this is the second time we hit a : then we had a class bound
              accstr.Add( tempstr );
            }

            anchor = i + 1;
          }

        }//end for
        //handle Class | Interface Bounds
        InterfaceBound.Clear();
        // The first bound becomes the class bound and the rest are interface bounds, in order.
        // An empty first bound, as in "T::Ljava/lang/Comparable&lt;TT;&gt;;", leaves ClassBound null.
        if( accstr.Count > 0 ) {
          // get class bound string
          string cbstr = accstr[0];
          sttmpA = null;
          if( cbstr.Length > 0 ) {
            sttmpA = new SignatureType();
            sttmpA.Representation = cbstr;
          }
          ClassBound = sttmpA;

          // get rest of accumulated type arguments
          if( accstr.Count > 0 )accstr.RemoveAt( 0 );

          foreach (var item in accstr) {
            sttmpB = new SignatureType();
            sttmpB.Representation = item;
            InterfaceBound.Add( sttmpB );
          }
        }//end if
        


      }

      /// <summary>
      /// Returns the internal format representation of this formal type parameter.
      /// </summary>
      /// <returns>The internal format representation.</returns>
      public override string ToString() {
        StringBuilder sb = new StringBuilder();
        sb.Append( Id );
        sb.Append( ':' );

        // add class bound
        sb.Append( ClassBound );
        // add interface bounds
        foreach (var item in InterfaceBound) {
          sb.Append( ':' );
          sb.Append( item );
        }//end foreach


        return sb.ToString();
      }//end ToString


      #endregion

      #region Public Properties
      /// <summary>
      /// Gets or sets the identifier.
      /// </summary>
      /// <value>
      /// The identifier.
      /// </value>
      public string Id {
        get;
        set;
      }
      /// <summary>
      /// Gets or sets the class bound.
      /// </summary>
      /// <value>
      /// The class bound.
      /// </value>
      public SignatureType ClassBound {
        get;
        set;
      }
      /// <summary>
      /// Gets or sets the interface bound.
      /// </summary>
      /// <value>
      /// The interface bound.
      /// </value>
      public List<SignatureType> InterfaceBound {
        get;
        set;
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
          Parse( value );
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
          StringBuilder sb = new StringBuilder();
          sb.Append( Id );
          // The extends clause is left out only when the class bound is java.lang.Object and there
          // are no interface bounds, so "T" stays plain while "T extends Number & Comparable"
          // lists every bound.
          if( ClassBound == null || !ClassBound.Name.Equals("java.lang.Object") || (InterfaceBound != null && InterfaceBound.Count > 0) ) {
            sb.Append(" extends ");
            string sep = "";
            if( ClassBound != null ) {
              sb.Append(ClassBound.SourceView);
              sep = " & ";
            }
            if(InterfaceBound != null) {
              foreach (var ss in InterfaceBound) {
                sb.Append(sep);
                sb.Append(ss.SourceView);
                sep = " & ";
              }
            }
          }
          return sb.ToString();
        }
      }
      #endregion
    }
}
