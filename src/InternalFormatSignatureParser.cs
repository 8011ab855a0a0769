using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RENSAREN.VALMELOR.LookingGlass
{
  /// <summary>
  /// Parses internal format signature definitions.
  /// </summary>
  /// <remarks>
  /// This is the default way of parsing signatures. 
  /// </remarks>
  public static class InternalFormatSignatureParser
  {
    /// <summary>
    /// Resets dimension, descriptor, ancestry and template types before parsing, so a reused SignatureType keeps
    /// nothing from an earlier definition; a null or empty definition leaves it as an int with no
    /// template types.
    /// </summary>
    public static void ParseSignatureType(string definition, SignatureType st)
    {
      int i = 0;
      string tparamdef = null;
      st.Dimension = 0;
      st.DescriptorCode = DescriptorCode.INTEGER;
      st.Ancestry = SignatureType.AncestryModifier.None;
      if (st.TemplateTypes == null)
      {
        st.TemplateTypes = new List<SignatureType>();
      }
      st.TemplateTypes.Clear();
      /*
       * Messing with "Wildcards" in the type declaration, in this case
       * it is only the '[', '+', and '-' characters. If encountered, 
       * assign their contextual values.
       * */
      if (definition!=null && definition.Length > 0)
      {
        // Leading '[', '+' and '-' are counted or applied before the type code; each '[' adds one
        // dimension, so "[[I" gives Dimension 2 and code 'I'. The index check comes after the
        // character read, so a definition made only of these characters reads past its end.
        for (; (definition[i] == '[' || definition[i] == '+' || definition[i] == '-') && i < definition.Length; i++)
        {
          if (definition[i] == '[')
          {
            st.Dimension++;
          }
          if (definition[i] == '+')
          {
            st.Ancestry = SignatureType.AncestryModifier.Extends;
          }
          if (definition[i] == '-')
          {
            st.Ancestry = SignatureType.AncestryModifier.Superclass;
          }
        }
        
        /*
         * Type Declaration Characters: 
         *  B  byte
         *  C  char
         *  D  double
         *  F  float
         *  I  int
         *  J  long
         *  L  class or interface
         *  S  short
         *  Z  boolean
         *  T  or type variable
         *   [  one array dimension
         *   V  void
         * */
        st.DescriptorCode = (DescriptorCode)definition[i];

        switch ( st.DescriptorCode )      // time to set the type name and see about
        {                                    // type arguments
          case DescriptorCode.BYTE:
            st.Name = "byte";
            break;
          case DescriptorCode.CHAR:
            st.Name = "char";
            break;
          case DescriptorCode.DOUBLE:
            st.Name = "double";
            break;
          case DescriptorCode.FLOAT:
            st.Name = "float";
            break;
          case DescriptorCode.INTEGER:
            st.Name = "int";
            break;
          case DescriptorCode.LONG:
            st.Name = "long";
            break;
          case DescriptorCode.SHORT:
            st.Name = "short";
            break;
          case DescriptorCode.BOOLEAN:
            st.Name = "boolean";
            break;
          case DescriptorCode.VOID:
            st.Name = "void";
            break;
          case (DescriptorCode)'*':
            // The unbounded wildcard '*' has no name of its own; its source form is "?".
            st.Name = "?";
            break;
          case DescriptorCode.OBJECT:
          case DescriptorCode.TYPEVAR:
            // Both the class name and the template part are cut from the whole definition, so they
            // rely on Dimension and Ancestry already being set by the prefix loop.
            st.InternalName = ExtractInternalClassInfo(definition, st);
            tparamdef = ExtractTemplateParameterDefinition(definition);
            if (tparamdef != null)
            {
              // Each top-level template argument is parsed recursively into its own SignatureType,
              // so nested generics build a tree.
              string[] tarr = SeparateSignatureTypes(tparamdef);
              SignatureType stemp;
              foreach (string oneType in tarr)
              {
                stemp = new SignatureType();
                stemp.InternalFormatParse(oneType);
                st.TemplateTypes.Add(stemp);
              }
            }
            break;
          default:
            // Any code outside the switch, including a stray character after the prefixes, ends
            // the parse with an exception.
            throw new GlassException("Signature format exception: The type code for the signature type is not recognized: " + st.DescriptorCode);
        }//end switch desc type
      }//end got something
    }
    /// <summary>
    /// Splits a class signature into an optional leading "&lt;...&gt;" formal parameter block and
    /// the heritage part, the superclass followed by any interfaces. A blank definition makes the
    /// signature inactive instead of throwing.
    /// </summary>
    public static void ParseClassSignature(string definition, ClassSignature cs)
    {
      // make sure there's something to process
      if (string.IsNullOrWhiteSpace(definition))
      {
        cs.active = false;
        return;
      }
      // Cleared first, as the source-view parser does, so a reused signature keeps nothing old.
      cs.Clear();
      cs.active = true;

      // start processing
      int i = 0;
      int depth = 0;
      char cc = '\0';
      bool inFormalParameters = false;
      bool heritage = false;
      StringBuilder sb = new StringBuilder();
      string formalparm = null;
      for (i = 0; i < definition.Length; i++)
      {
        cc = definition[i];
        // if we are on the first index
        // is it a non standard class?     
        if (i == 0)
        {                                              // yes, this is the first char in the signature, identify it
          // Only a '<' at index 0 opens a formal parameter block; any other first character means
          // the whole string is heritage.
          if (cc == '<')
          {
            inFormalParameters = true;
            depth++;
            continue;
          }
          else
          {
            heritage = true;
            inFormalParameters = false;
          }
        }// end if first                             
        // format type parameter
        if (inFormalParameters)
        {
          if (cc == '<')
          {
            // The depth counter lets nested brackets such as "<T:Ljava/util/List<TU;>;>" stay
            // inside the block until the outer '>' closes it.
            depth++;
            sb.Append(cc);
            continue;
          }
          if (cc == '>')
          {
            depth--;
            // Depth back at zero marks the end of the formal block; the closing '>' is not kept,
            // and every character after it is collected as heritage.
            if (depth == 0)
            {
              formalparm = sb.ToString();
              heritage = true;
              inFormalParameters = false;
              sb.Length = 0;
              continue;
            }
            sb.Append(cc);
            continue;
          }
          sb.Append(cc);
        }
        if (heritage)
        {
          sb.Append(cc);
        }
      }// end for
      // last entries
      string heritagestr = sb.ToString();
      // Formal parameters are parsed before heritage; formalparm stays null when there is no
      // leading '<', which ParseFormalParameters treats as none.
      ParseFormalParameters(formalparm, cs.FormalTypeParameters);
      ParseHeritage(heritagestr, cs);

    }
    /// <summary>
    /// A blank definition only clears the active flag and leaves expandedType as it was.
    /// </summary>
    public static void ParseFieldSignature(string definition, FieldSignature fs)
    {
      if (string.IsNullOrWhiteSpace(definition))
      {
        fs.active = false;
        return;
      }

      fs.expandedType.InternalFormatParse(definition);
      fs.active = true;

    }
    /// <summary>
    /// Walks a method signature one character at a time: a leading "&lt;...&gt;" block gives the
    /// formal type parameters, types between '(' and ')' go into typesList, the first type after
    /// ')' becomes the return type, and each type after a '^' becomes an exception type.
    /// </summary>
    public static void ParseMethodSignature(string definition, MethodSignature ms)
    {
      //make sure we got something
      int i = 0;
      int j = 0;
      bool isLastChar = false;
      bool paramsBegin = false;
      bool paramsEnd = false;
      bool throwsBegin = false;
      StringBuilder sb = null;
      bool processType = false;
      bool objType = false;
      bool templType = false;
      bool isArray = false;
      bool isCodeType = false;
      bool inTemplateParams = false;
      int TParamLvl = 0;
      if (string.IsNullOrEmpty(definition))
      {
        ms.Clear();
        return;
      }
      sb = new StringBuilder();
      // i holds the total length, so j == i is true only on the last character.
      i = definition.Length;
      ms.Clear();
      ms.active = true;
      if (definition[0] == '<')
      {
        // The formal block holds no '(', so it ends just before the parameter list.
        ParseFormalParameters(definition.Substring(1, definition.IndexOf('(') - 2), ms.FormalTypeParameters);
      }
      // big for loop
      foreach (char cc in definition)
      {
        //Evaluate TParamLvl, to see if we should be in template declaration mode or not
        if (cc == '<')
        {
          // TParamLvl counts '<' nesting so a ';' inside type arguments does not end the enclosing
          // type.
          TParamLvl++;
        }
        if (cc == '>')
        {
          TParamLvl--;
        }
        if (TParamLvl > 0)
        {
          inTemplateParams = true;
        }
        else
        {
          inTemplateParams = false;
        }


        j++;
        if (j == i)
        {
          isLastChar = true;
        }
        else
        {
          isLastChar = false;
        }
        // The '(' only opens the parameter list; it is skipped and a new type is expected next.
        if (!paramsBegin && cc == '(')
        {
          paramsBegin = true;
          processType = true;
          continue;
        }
        if (paramsBegin && cc == ')')
        {
          // Each '[' of a parameter is kept in the buffer, so a parameter like "[I" stays an array.
          paramsBegin = false;
          paramsEnd = true;
          processType = true;
          isArray = false;
          continue;
        }

        if (paramsBegin)
        {
          if (processType)
          {
            objType = false;
            templType = false;
            isCodeType = false;
            switch (cc)
            {
              case 'L':
                objType = true;
                break;
              case 'T':
                templType = true;
                break;
              case '[':
                isArray = true;
                sb.Append(cc);
                continue;
              case 'B':
              case 'C':
              case 'D':
              case 'F':
              case 'I':
              case 'J':
              case 'S':
              case 'Z':
                isCodeType = true;
                break;
              default:
                throw new FormatException("Invalid type code detected for signature: " + cc + " : Full definition parsed: " + definition);

            }//end switch
            if (isCodeType)
            {
              // A primitive code ends the type (after any '[' already in the buffer), so it goes
              // straight into the list and the next character starts a new type.
              ms.typesList.Add(SignatureType.ParseExternal(sb.Append(cc).ToString()));
              sb.Clear();
              continue;
            }
            if (objType || templType)
            {
              sb.Append(cc);
              processType = false;
              continue;
            }

          }//end process type
          if (templType || objType)
          {
            sb.Append(cc);
            // An object or type variable ends only at a ';' outside any template arguments;
            // "Ljava/util/List<TT;>;" closes at the last ';', not the inner one.
            if (cc == ';' && !inTemplateParams)
            {
              ms.typesList.Add(SignatureType.ParseExternal(sb.ToString()));
              sb.Clear();
              templType = false;
              objType = false;
              processType = true;

            }
          }// end templType || objType
        }//end paramsBegin

        if (paramsEnd)
        {
          if (processType)
          {
            objType = false;
            templType = false;
            isCodeType = false;
            switch (cc)
            {
              case 'L':
                objType = true;
                break;
              case 'T':
                templType = true;
                break;
              case '[':
                isArray = true;
                sb.Append(cc);
                continue;
              case 'B':
              case 'C':
              case 'D':
              case 'F':
              case 'I':
              case 'J':
              case 'S':
              case 'V':
              case 'Z':
                isCodeType = true;
                break;
              default:

                throw new FormatException("Invalid type code detected for signature: " + cc);
            }//end switch
            if (isCodeType)
            {
              // A primitive or 'V' return is a whole type; only a throws part can follow it.
              ms.returnType = SignatureType.ParseExternal(sb.Append(cc).ToString());
              sb.Clear();
              paramsEnd = false;
              continue;
            }
            // As for parameters, an array return type keeps its '[' in the buffer, so "[I" after
            // ')' stays an array.
            if (objType || templType || isArray)
            {
              sb.Append(cc);
              processType = false;
              continue;
            }

          }//end process type
          if (templType || objType)
          {
            sb.Append(cc);
            // Besides ';', the last character also ends the return type, so a definition that ends
            // without ';' still gets a return type.
            if ((cc == ';' && !inTemplateParams) || isLastChar)
            {
              ms.returnType = SignatureType.ParseExternal(sb.ToString());
              sb.Clear();
              templType = false;
              objType = false;
              processType = true;
              isArray = false;
              paramsEnd = false;
              continue;
            }
          }// end templType || objType
        }//end paramsEnd

        // Each '^' after the return type starts one exception type, ended by its closing ';'.
        if (!paramsBegin && cc == '^')
        {
          throwsBegin = true;
          continue;
        }
        if (throwsBegin)
        {
          sb.Append(cc);
          if (cc == ';' && !inTemplateParams)
          {
            ms.AddExceptionType(SignatureType.ParseExternal(sb.ToString()));
            sb.Clear();
          }
        }
      }//end foreach
    }
    /// <summary>
    /// An empty definition clears the signature and leaves it inactive; otherwise the whole string
    /// is parsed as one type.
    /// </summary>
    public static void ParseVariableSignature(string definition, VariableSignature vs)
    {
      if (string.IsNullOrEmpty(definition))
      {
        vs.Clear();
        return;
      }
      vs.accessType = SignatureType.ParseExternal(definition);
      vs.active = true;
    }
    /// <summary>
    /// Splits a run of type arguments after each top-level ';', '*' (the unbounded wildcard) or
    /// primitive array type, so "TK;Ljava/util/List&lt;TV;&gt;;" gives two entries. Characters
    /// after the last cut are dropped.
    /// </summary>
    private static string[] SeparateSignatureTypes(string tparamdef)
    {
      int i = 0;
      char cc = '\0';
      int depth = 0;
      bool cancut = true;
      StringBuilder sb = new StringBuilder();
      List<string> typelist = new List<string>();
      // predetermine all things in the template parameter list,
      // just don't include < & >
      for (i = 0; i < tparamdef.Length; i++)
      {
        cc = tparamdef[i];
        if (cc == '<')
        {
          depth++;
        }
        // cancut is set after the '<' count rises but before the '>' count falls, so a ';' inside
        // brackets never splits and the closing '>' still counts as inside.
        if (depth > 0)
        {
          cancut = false;
        }
        else
        {
          cancut = true;
        }
        if (cc == '>')
        {
          depth--;
        }

        // An array of a primitive type, such as "[I", ends at its type code, with no ';'.
        bool primitiveArray = sb.ToString().Contains('[') && sb.ToString().Trim('[', '+', '-').Length == 0 && "BCDFIJSZ".IndexOf(cc) >= 0;
        sb.Append(cc);
        if (cancut && (cc == ';' || cc == '*' || primitiveArray))
        {
          typelist.Add(sb.ToString());
          sb.Length = 0;
        }

      }// end for


      return typelist.ToArray();
    }
    /// <summary>
    /// Gets the joint point, defined as the index which marks the end of "L<classname>;" 
    /// or the beginning of "<templateParameter>" progression. Will return -1 if no
    /// valid joint point.
    /// </summary>
    /// <returns>The point of joint preservation for the segmentation of the 
    /// internal format string representation signature.</returns>
    static int JointPoint( string definition ){
      int firstSemicolon         = 0;
      int firstTemplateOpen    = 0;
      int retVal                     = 0;

      if( string.IsNullOrWhiteSpace( definition ) ){
        return -1;
      }

      // A lone ';' or '<' has no name before it, so there is no joint point.
      if(definition.Length == 1)
      {
        if(definition[0] == ';' || definition[0] == '<')
        {
          return -1;
        }
      }
      firstSemicolon        = definition.IndexOf(';');//find first instance of ';'
      firstTemplateOpen  = definition.IndexOf('<');//find first instance of '<'
      retVal                  = definition.Length - 1;// default to last index

      //MARK: if we have a template opening, the joint is before the '<' whose '>' ends the type, or
      // before the last ';' when none does; an inner class of a generic class, such as
      // "LOuter<TT;>.Inner<TU;>;", so keeps "Outer<TT;>.Inner" as its name.
      if( firstTemplateOpen != -1 )
      {
        retVal = definition.LastIndexOf(';') - 1;
        for( int k = retVal, depth = 0; k >= 0 && definition[retVal] == '>'; k-- )
        {
          if( definition[k] == '>' ) depth++;
          if( definition[k] == '<' && --depth == 0 ) { retVal = k - 1; break; }
        }
      }
      else if( firstSemicolon != -1 )
      {
        retVal = firstSemicolon - 1;
      }

      return retVal;
    }
    /// <summary>
    /// Cuts the class name out of the definition using the joint point, shifting for a leading
    /// ancestry sign and each '['.
    /// </summary>
    static string ExtractInternalClassInfo( string definition, SignatureType st ){
      string retS = "";
      int begin  = 1;
      int end    = JointPoint( definition );
      if( st.Ancestry != 0 ){
        begin++;
        end--;
      }
      // The name starts after the type code and any '[' prefixes; end is used as a length by
      // Substring, so it is reduced by the same prefix count.
      begin += st.Dimension;
      end   -= st.Dimension;
      // A negative length means there is no name to cut, and an empty string is returned.
      if(end < 0){
        return retS;
      }

      retS = definition.Substring( begin, end );
      return retS;
    }
    /// <summary>
    /// Returns the text between the outer '&lt;' and '&gt;' of a definition ending in "&gt;;", or
    /// null if it has no template arguments.
    /// </summary>
    static string ExtractTemplateParameterDefinition( string definition ){

      string retS = null;
      int jointIndex  = 0;
      int endIndex    = definition.Length - 1;
      jointIndex = JointPoint( definition );

      // further verification of template parameter format.
      if( jointIndex != -1 
          && definition[jointIndex + 1] == '<'
          && definition[endIndex - 1] == '>' && definition[endIndex] == ';' 
        ){
        int beginTemplateDef = jointIndex + 2;
        // Example: in "Ljava/util/List<TT;>;" the joint is 14 and the last index 20, so the text
        // starts at 16 with length 20 - 14 - 3 = 3, giving "TT;".
        int endTemplateDef   = endIndex - jointIndex - 3;
        retS = definition.Substring( beginTemplateDef, endTemplateDef );
      }
      return retS;
    }
    /// <summary>
    /// Parses the formal parm string
    /// </summary>
    /// <param name="formalparmstr">Formal parm string.</param>
    /// <param name="formalList">The list the parameters replace.</param>
    static void ParseFormalParameters( string formalparmstr, List<FormalTypeParameter> formalList )
    {
      int brackets = 0;
      StringBuilder sb = new StringBuilder();
      // separate all of the characters when tp lvl = 0
      List<string> litmp = new List<string> ();
      List<string> limstr = new List<string> ();
      if( formalparmstr == null )
      {
        return;
      }
      // parse the formalparm string, pushing all single formal parms singularly onto this temporary lazy list
      foreach (char cc in formalparmstr)
      {
        sb.Append( cc );
        if( cc == '<' ) brackets++;
        if( cc == '>' ) brackets--;
        if( brackets == 0 && cc == ';' )
        {
          litmp.Add( sb.ToString() );
          sb.Length = 0;
        }
      }// end foreach

      // now take the lazy list and combined the items into the actual formal type parameter list
      foreach (string item in litmp)
      {
        if( !item.StartsWith( ":" ) )
        {
          limstr.Add( item );
        }
        else
        {
          int index = limstr.Count-1;
          // A leading ':' piece with no parameter before it is dropped.
          if( index != -1 )
          {
            string tmpvar = limstr[index];            // we need to get this, can't put it directly into the parenthesis with the var
            tmpvar += item;
            limstr[index] = tmpvar;
          }
        }
      }//end foreach

      // The list is cleared only here; a null formal string leaves it as it was.
      formalList.Clear();
      foreach (string item in limstr)
      {
        var ftp = new FormalTypeParameter();
        ftp.Parse( item );
        formalList.Add( ftp );
      }

    }
    /// <summary>
    /// The first top-level ';'-terminated type becomes the superclass and each later one a super
    /// interface, in order.
    /// </summary>
    private static void ParseHeritage( string heritage, ClassSignature cs )
    {
      int brackets = 0;
      StringBuilder sb = new StringBuilder();
      // separate all of the characters when tp lvl = 0
      List<string> litmp = new List<string> ();
      if( heritage == null )
      {
        return;
      }
      bool isclass = true;      // sets up to be superclass
      // parse the heritage string, pushing all single types singularly onto this temporary lazy list
      foreach (char cc in heritage)
      {
        sb.Append( cc );
        if( cc == '<' ) brackets++;
        if( cc == '>' ) brackets--;
        if( brackets == 0 && cc == ';' )
        {
          litmp.Add( sb.ToString() );
          sb.Length = 0;
        }
      }// end foreach

      // now take the lazy list and assign the super class and super interfaces

      cs.SuperInterfaces.Clear();
      foreach (string item in litmp)
      {
        var st = new SignatureType();
        // Each entry is parsed through its Representation setter into a full SignatureType.
        st.Representation = item;
        if( isclass )
        {
          cs.SuperClass = st;
          isclass = false;
        }
        else
        {
          cs.SuperInterfaces.Add( st );
        }
      }// end foreach

    }
  }//end InternalFormatSignatureParser
}
