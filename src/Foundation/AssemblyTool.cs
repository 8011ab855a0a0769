using System;
using Generic = System.Collections.Generic;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    /// <summary>
    /// Emits opcodes into the code of a method that is being edited.
    /// </summary>
	public class AssemblyTool 
	{
		public const byte BAD_TYPE = 0;
		public const byte BOOLEAN_TYPE = 4;
		public const byte CHAR_TYPE = 5;
		public const byte FLOAT_TYPE = 6;
		public const byte DOUBLE_TYPE = 7;
		public const byte BYTE_TYPE = 8;
		public const byte SHORT_TYPE = 9;
		public const byte INT_TYPE = 10;
		public const byte LONG_TYPE = 11;

		private Generic.Dictionary<string,byte> nlookup = new Generic.Dictionary<string,byte>();
		private ClassEditor ce = null;
		private MethodEditor me = null;
		private ushort lineNumber = Opcode.NOLINE;
		private string label = null;
		private Opcode lastAdded = null;
		/// <summary>
		/// Creates a new instance of <code>AssemblyTool</code>. Use this object to write opcodes
		/// to bytecode for a method
		/// </summary>
		/// <param name="ce">Point this to a class editor class handle</param>
		/// <param name="me">Point this to a method editor class handle</param>
		public AssemblyTool(ClassEditor ce, MethodEditor me)
		{
			this.ce = ce;
			this.me = me;
			nlookup = BCEUtils.GetInverseArrayTypes();
		}
        
		
		/// <summary>
		/// Translates a generic class file attribute to a specific class file attribute. It
		/// assumes that the attribute is well formed.
		/// </summary>
		/// <param name="attType">Type of attribute in string form. Example: "Code" or "SourceFile"</param>
		/// <param name="generic">The generic attribute to translate</param>
		public static AttributeInfo TranslateToSpecificAttributeType(string attType, GenericAttributeInfo generic)
		{
			AttributeInfo att = null;

			switch(attType)
			{
				case "SourceFile":
					att = new SourceFileAttributeInfo(generic);
					break;
					
				case "Deprecated":
					att = new DeprecatedAttributeInfo(generic);
					break;

				case "Synthetic":
					att = new SyntheticAttributeInfo(generic);
					break;
					
				case "ConstantValue":
					att = new ConstantAttributeInfo(generic);
					break;
					
				case "Code":
					att = new CodeAttributeInfo(generic);
					break;
					
				case "Exceptions":
					att = new ExceptionsAttributeInfo(generic);
					break;
					
				case "LineNumberTable":
					att = new LineNumberTableAttributeInfo(generic);
					break;
					
				case "LocalVariableTable":
					att = new LocalVariableTableAttributeInfo(generic);
					break;
					
				case "LocalVariableTypeTable":
					att = new LocalVariableTypeTableAttributeInfo(generic);
					break;

				case "Signature":
					att = new SignatureAttributeInfo(generic);
					break;
					
				case "BootstrapMethods":
					att = new BootstrapMethodsAttributeInfo(generic);
					break;
					
				case "RuntimeVisibleAnnotations":
					att = new RuntimeVisibleAnnotationsAttributeInfo(generic);
					break;

				case "RuntimeInvisibleAnnotations":
					att = new RuntimeInvisibleAnnotationsAttributeInfo(generic);
					break;

				case "RuntimeVisibleParameterAnnotations":
					att = new RuntimeVisibleParameterAnnotationsAttributeInfo(generic);
					break;

				case "RuntimeInvisibleParameterAnnotations":
					att = new RuntimeInvisibleParameterAnnotationsAttributeInfo(generic);
					break;

				case "RuntimeVisibleTypeAnnotations":
					att = new RuntimeVisibleTypeAnnotationsAttributeInfo(generic);
					break;

                case "RuntimeInvisibleTypeAnnotations":
                    att = new RuntimeInvisibleTypeAnnotationsAttributeInfo(generic);
                    break;
                    
                case "StackMapTable":
					att = new StackMapTableAttributeInfo(generic);
					break;
					
				case "InnerClasses":
					att = new InnerClassesAttributeInfo(generic);
					break;
					
				case "EnclosingMethod":
					att = new EnclosingMethodAttributeInfo(generic);
					break;

				case "Record":
					att = new RecordAttributeInfo(generic);
					break;
					
				case "PermittedSubclasses":
					att = new PermittedSubclassesAttributeInfo(generic);
					break;
					
				case "SourceDebugExtension":
					att = new SourceDebugExtensionAttributeInfo(generic);
					break;
					
				case "AnnotationDefault":
					att = new AnnotationDefaultAttributeInfo(generic);
					break;
					
				case "Module":
					att = new ModuleAttributeInfo(generic);
					break;
					
				case "ModulePackages":
					att = new ModulePackagesAttributeInfo(generic);
					break;
					
				case "ModuleMainClass":
					att = new ModuleMainClassAttributeInfo(generic);
					break;
					
				case "NestHost":
					att = new NestHostAttributeInfo(generic);
					break;
					
				case "NestMembers":
					att = new NestMembersAttributeInfo(generic);
					break;
					
				case "MethodParameters":
					att = new MethodParametersAttributeInfo(generic);
					break;
			}
			
			return att;
		}
		/// <summary>Used during construction of code attribute. Called to emit the exception table in the code attribute.</summary>
		public void AddExceptionEntry(string startingLabel, string endingLabel, string handlerLabel, string className)
		{
			me.AddExceptionEntry(startingLabel, endingLabel, handlerLabel, className);
		}
		/// <summary>Used to request a local variable. Each sequential request returns an incrementing index. No reusing of local variables.
		/// <p> You may read a local variable that is a reference type (object or array), prior to storing the value, verify would complain. So ensuring
		/// that all local variables are explicitly assigned is required even if for instance null.</p></summary>
		public int  AllocateLocalVariable()
		{
			int ndx = me.LocalVarCount;
			
			me.LocalVarCount = ndx + 1;
			
			return ndx;
		}
		private int intLabelCnt = 0;
		/// <summary>Use this to point a label at the next emitted opcode during the writing of method instructions.
		/// At any one point only 1 label can be pointing. This is typically used to define a target for a jump instruction.</summary>
		/// <param name="label"><code>String</code> value that is an arbitrary name for a particular opcode position for method.</param>
		public void  PointLabel(string label)
		{
			this.label = label;
		}
        /// <summary>Use this to post point a label at the lastly emitted opcode during the writing of method instructions.
        /// See <see cref="LastAdded"/></summary>
        /// <param name="label"><code>String</code> value that is an arbitrary name for a particular opcode position for method.</param>
        public void PostPointLabel(string label)
        {
            if (this.lastAdded != null)
            {
                this.lastAdded.AddLabel(label);
            }
        }
        
		/// <summary>Emits a non-opcode 'special' instruction into the method. The dummy has no value in
		/// and of itself but it can denote beginning or ending a grouped set of instructions.</summary>
		public Opcode Dummy()
		{
			Opcode ret = new Dummy();
			
			me.AddOpcode(ret);
			Decorate(ret);
            return ret;
		}
		
		/// <summary>
		/// Emits a Group Start marker into its special space. This method does nothing
		/// but emit a group start. Use it together with <see cref="EndGroup()"/> to mark a grouping.
		/// </summary>
		public Opcode StartGroup()
		{
      		Opcode ret = new GroupStart();
			
			me.AddOpcode(ret);
			Decorate(ret);
            return ret;
		}
		
		/// <summary>
		/// Emits a Group End marker into its special space. This method does nothing
		/// but emit a group end. Use it together with <see cref="StartGroup()"/> to mark a grouping.
		/// </summary>        
		public Opcode EndGroup()
		{
			Opcode ret = new GroupEnd();
			
			me.AddOpcode(ret);
			Decorate(ret);
            return ret;
		}
		
		/// <summary>Sets the line number that applies to the next opcode emitted</summary>
		public void  PointLineNumber(int lineNumber)
		{
			this.PointLineNumber((ushort) lineNumber);
		}
		/// <summary>Sets the line number that applies to the next opcode emitted</summary>
		public void  PointLineNumber(ushort lineNumber)
		{
			this.lineNumber = lineNumber;
		}
		/// <summary>Emits a goto opcode, the branch range is signed 16 bit value</summary>
		/// <param name="label">the target label to branch to</param>
		public Opcode Goto(string label)
		{
			// The destination is kept as a label name and resolved later because PleaseRefine is
			// set. The label may be pointed after this jump is emitted.
			Opcode ret = new Goto();
            ret.PleaseRefine = true;
            ret.AddDestinationArg(label);
			me.AddOpcode(ret);
			Decorate(ret);
            return ret;
		}
		/// <summary>Emits a jsr opcode, the branch range is signed 16 bit value</summary>
		/// <param name="label">the target label to branch to</param>
		public Opcode Jsr(string label)
		{
			Opcode ret = new Jsr();
            ret.PleaseRefine = true;
            ret.AddDestinationArg(label);
			me.AddOpcode(ret);
			Decorate(ret);
            return ret;
		}
		/// <summary>Emits an opcode to push an integer constant on the operand stack.
		/// Supports deciding between the various opcodes that can achieve this goal</summary>
		public Opcode Push(int value)
		{
            Opcode op = null;
			ushort ndxi = 0;
			
			switch (value)
			{
				case (- 1):  op = new Iconst_m1();  break;
				
				case ( 0):  op = new Iconst_0();  break;
				
				case ( 1):  op = new Iconst_1();  break;
				
				case ( 2):  op = new Iconst_2();  break;
				
				case ( 3):  op = new Iconst_3();  break;
				
				case ( 4):  op = new Iconst_4();  break;
				
				case ( 5):  op = new Iconst_5();  break;
			}
			if (op == null)
			{
				if (System.SByte.MinValue <= value && value <= System.SByte.MaxValue)
				{
					op = new Bipush();
					// The cast keeps the low 8 bits in two's complement, so -100 is stored as the
					// byte 156 and bipush sign-extends it back.
					op.AddArg((byte) value);
                }
				else if (System.Int16.MinValue <= value && value <= System.Int16.MaxValue)
				{
					op = new Sipush();
					// The cast keeps the low 16 bits, so -1000 is stored as 64536 and sipush
					// sign-extends it back.
					op.AddArg((ushort) value);
                }
				else
				{
					ndxi = ce.CreateConstantAttribute(value).ValueIndex;
					// ldc has only a one-byte index, so pool indexes above 255 need the two-byte
					// ldc_w.
					if (ndxi <= Byte.MaxValue)
					{
						op = new Ldc();
						op.AddFieldIndex((byte) ndxi);
                    }
					else
					{
						op = new Ldc_w();
						op.AddFieldIndex(ndxi);
                    }
                }
			}
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to push a boolean constant on the operand stack.
		/// Supports deciding between the various opcodes that can achieve this goal</summary>
		public Opcode Push(bool value)
		{
            Opcode op = null;
			
			// true is pushed as int 1 and false as int 0, so booleans take the iconst_1 and
			// iconst_0 forms.
			if (value)
			{
				op = this.Push(1);
            }
			else
			{
				op = this.Push(0);
            }
            return op;
		}
		/// <summary>Emits an opcode to push an unsigned short constant on the operand stack.
		/// Supports deciding between the various opcodes that can achieve this goal</summary>
		public Opcode Push(ushort value)
		{
            // A ushort above 32767 does not fit sipush, so it goes through the int constant pool
            // path. For example, 40000 is loaded with ldc or ldc_w.
            return this.Push((int) value);
		}
		/// <summary>Emits an opcode to push a byte constant on the operand stack.
		/// Supports deciding between the various opcodes that can achieve this goal</summary>
		public Opcode Push(byte value)
		{
            return this.Push((int) value);
		}
		/// <summary>Emits an opcode to push a long constant on the operand stack.
		/// Supports deciding between the various opcodes that can achieve this goal</summary>
		public Opcode Push(long value)
		{
			Opcode op = null;
			ushort ndxi = 0;
			
			// Only 0 and 1 have lconst forms. Every other long goes through the pool, and ldc2_w
			// is the only load for long constants, so no index-size choice is needed.
			switch (value)
			{
				case 0:  op = new Lconst_0();  break;

				case 1:  op = new Lconst_1();  break;
			}
			if (op == null)
			{
				ndxi = ce.CreateConstantAttribute(value).ValueIndex;
				op = new Ldc2_w();
				op.AddFieldIndex(ndxi);
            }
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to push a float constant on the operand stack.
		/// Supports deciding between the various opcodes that can achieve this goal</summary>
		public Opcode Push(float value)
		{
			Opcode op = null;
			ushort ndxi = 0;
			
			// Only exactly 0, 1 and 2 use fconst_*. Negative zero compares equal to 0f but is not
			// fconst_0's value, so it goes to the pool, as NaN does.
			if (value == 0f && !float.IsNegative(value))
			{
				op = new Fconst_0();
            }
			else if (value == 1f)
			{
				op = new Fconst_1();
            }
			else if (value == 2f)
			{
				op = new Fconst_2();
            }
			if (op == null)
			{
				ndxi = ce.CreateConstantAttribute(value).ValueIndex;
				if (ndxi <= Byte.MaxValue)
				{
					op = new Ldc();
					op.AddFieldIndex((byte) ndxi);
                }
				else
				{
					op = new Ldc_w();
					op.AddFieldIndex(ndxi);
                }
            }
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to push a double constant on the operand stack.
		/// Supports deciding between the various opcodes that can achieve this goal</summary>
		public Opcode Push(double value)
		{
			Opcode op = null;
			ushort ndxi = 0;

			// Only 0 and 1 use dconst_*. All other doubles, including NaN and negative zero, become
			// pool constants loaded with ldc2_w.
			if (value == 0 && !double.IsNegative(value))
			{
				op = new Dconst_0();
            }
			else if (value == 1)
			{
				op = new Dconst_1();
            }
			if (op == null)
			{
				ndxi = ce.CreateConstantAttribute(value).ValueIndex;
				op = new Ldc2_w();
				op.AddFieldIndex(ndxi);
            }
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to push a string or null constant on the operand stack.
		/// Supports deciding between the various opcodes that can achieve this goal</summary>
		public Opcode Push(string value)
		{
            Opcode op = null;
			ushort ndxi = 0;
			
			// A null string becomes aconst_null. Push() already adds and decorates that opcode
			// itself.
			if (value == null)
			{
				op = Push();

                return op;
			}
			ndxi = ce.CreateConstantAttribute(value).ValueIndex;
			if (ndxi <= Byte.MaxValue)
			{
				op = new Ldc();
				op.AddFieldIndex((byte) ndxi);
            }
			else
			{
				op = new Ldc_w();
				op.AddFieldIndex(ndxi);
            }
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits opcodes that push the <code>java.lang.Class</code> instance for the given class name or array
		/// type. For class file versions up to 48 this adds a static cache field, loads the class through a
		/// <code>class$ (Ljava/lang/String;)Ljava/lang/Class;</code> method and generates that method only once if it doesn't already exist.</summary>
		public Opcode Push(JVMClassId value)
		{
            Opcode op = null;
			ushort ndxi = 0;

			// These label names are built from intLabelCnt, which counts up on every call, so each
			// call gets its own labels.
			string label_has_already = "has_already_" + intLabelCnt.ToString();
			string label_generate = "generate_" + intLabelCnt++.ToString();

            // Class file major versions above 48 push the class object directly as a constant.
            // Versions 48 and below get an inline lookup instead: a static cache field, a class$
            // call, and two labels.
            if (this.ce.MajorVersion > 48)
            {
                if (value == null)
                {
                    
                    op = Push();
                    
                    return op;
                }
                // Class constants are always emitted as ldc_w here, even when the pool index would
                // fit in one byte. Only the string and numeric pushes pick the shorter ldc form.
                ndxi = ce.CreateConstantAttribute(value).ValueIndex;
				
				op = new Ldc_w();
				op.AddFieldIndex(ndxi);
				me.AddOpcode(op);
				Decorate(op);
            }
            else
            {

                // A static field of type java.lang.Class is declared on the class being edited. It
                // is named by value.InternalAccessField and caches the looked-up class, so class$
                // runs only on the first pass through this code.
                this.ce.AddFieldAsType(Foundation.ModifierConstants.STATIC, value.InternalAccessField, BCEClass.ForName("java.lang.Class"));

                // The returned opcode is this first getstatic, not the last instruction emitted. A
                // label placed with PostPointLabel right after this call therefore lands on the
                // final Dummy through LastAdded, not on this returned opcode.
                op = this.Getstatic(this.ce.ClassName, value.InternalAccessField, "Ljava/lang/Class;");
                // When the cache field already holds a value, execution jumps straight to the
                // second getstatic and skips the class$ call.
                this.Ifnonnull(label_has_already);

                this.Push(value.FullClassName);
                // The class$ method looks up the class by its full name and leaves the Class on
                // the stack.
                this.Invokestatic(this.ce.ClassName, "class$", "(Ljava/lang/String;)Ljava/lang/Class;");
                // The Class is duplicated so that one copy is stored in the cache field and the
                // other stays on the stack as the result.
                this.Dup();
                this.Putstatic(this.ce.ClassName, value.InternalAccessField, "Ljava/lang/Class;");

                // Both paths leave exactly one Class reference on the stack and meet at
                // label_generate.
                this.Goto(label_generate);
                this.PointLabel(label_has_already);
                this.Getstatic(this.ce.ClassName, value.InternalAccessField, "Ljava/lang/Class;");

                // The two paths need a shared target after the second getstatic. The Dummy gives
                // label_generate an opcode to attach to.
                this.PointLabel(label_generate);
                this.Dummy();

                // The class$ helper method is generated at most once per class editor. The
                // editor's UsingClassGet flag guards it.
                if (!this.ce.UsingClassGet) this.ce.GenerateClassGet();
            }
            return op;
		}
		
		/// <summary>Emits an opcode to push null as a constant on the operand stack.</summary> 
		public Opcode Push()
		{
			Opcode op = new Aconst_null();
			me.AddOpcode(op);
			Decorate(op);
            return op;
        }
		/// <summary>Emits an opcode that will return the value on the stack, so it must be teh same type or promotable type
		/// without loss of any precision, so loaded to the stack must be a value that will fit in one of: int, long, float, double</summary>
		public Opcode Return()
		{
			// The return opcode follows the edited method's own descriptor, not what is actually
			// on the stack.
			ClassFileReturnsDescriptor cfret = me.MethodDescriptor.GetReturns();
			Opcode op = null;
			
			// Any array return type uses areturn, whatever its element type.
			if (cfret.Dimensions > 0)
			{
				op = new Areturn();
            }
			else
			{
				switch (cfret.TypeCode)
				{
					case 'L':  op = new Areturn();  break;
						
					// byte, char, short and boolean are all returned as int by the JVM, so they
					// share ireturn.
					case 'B':  case 'C':  case 'I':  case 'S':  case 'Z':  op = new Ireturn();  break;
						
					case 'V':  op = new Return();  break;
						
					case 'J':  op = new Lreturn();  break;
						
					case 'D':  op = new Dreturn();  break;

					case 'F':  op = new Freturn();  break;
				}
            }
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to load an integer from a local. Supports variable range indexing.</summary>
		public Opcode Iload(int value) 
		{
            Opcode op = null;

			switch (value)
			{
				case 0:  op = new Iload_0();  break;

				case 1:  op = new Iload_1();  break;

				case 2:  op = new Iload_2();  break;

				case 3:  op = new Iload_3();  break;
			}
			if (op == null)
			{
				if (0 <= value && value <= 255)
				{
					op = new Iload();
					op.AddArg((byte) value);
                }
				else if (256 <= value && value <= 65535)
				{
					op = new Iload();
					op.Wide = true;
					op.AddArg((ushort) value);
                }
				else
				{
					throw new System.ArgumentException("The Iload opcode is limited to values < 65536.");
                }
			}
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to load a long from a local. Supports variable range indexing.</summary>
		public Opcode Lload(int value) 
		{
			Opcode op = null;

			switch (value)
			{
				case 0:  op = new Lload_0();  break;
				
				case 1:  op = new Lload_1();  break;
				
				case 2:  op = new Lload_2();  break;
				
				case 3:  op = new Lload_3();  break;
			}
			if (op == null)
			{
				if (0 <= value && value <= 255)
				{
					op = new Lload();
					op.AddArg((byte) value);
                }
				else if (256 <= value && value <= 65535)
				{
					op = new Lload();
					op.Wide = true;
					op.AddArg((ushort) value);
                }
				else
				{
					throw new System.ArgumentException("The Lload opcode is limited to values < 65536.");
                }
			}
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to load a float from a local. Supports variable range indexing.</summary>
		public Opcode Fload(int value) 
		{
			Opcode op = null;

			switch (value)
			{
				case 0:  op = new Fload_0();  break;

				case 1:  op = new Fload_1();  break;

				case 2:  op = new Fload_2();  break;

				case 3:  op = new Fload_3();  break;
			}
			if (op == null)
			{
				if (0 <= value && value <= 255)
				{
					op = new Fload();
					op.AddArg((byte) value);
                }
				else if (256 <= value && value <= 65535)
				{
					op = new Fload();
					op.Wide = true;
					op.AddArg((ushort) value);
                }
				else
				{
					throw new System.ArgumentException("The Fload opcode is limited to values < 65536.");
                }
			}
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to load a double from a local. Supports variable range indexing.</summary>
		public Opcode Dload(int value) 
		{
			Opcode op = null;

			switch (value)
			{
				case 0:  op = new Dload_0();  break;

				case 1:  op = new Dload_1();  break;

				case 2:  op = new Dload_2();  break;

				case 3:  op = new Dload_3();  break;
			}
			if (op == null)
			{
				if (0 <= value && value <= 255)
				{
					op = new Dload();
					op.AddArg((byte) value);
                }
				else if (256 <= value && value <= 65535)
				{
					op = new Dload();
					op.Wide = true;
					op.AddArg((ushort) value);
                }
				else
				{
					throw new System.ArgumentException("The Dload opcode is limited to values < 65536.");
                }
			}
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to load an object or array from a local. Supports variable range indexing.</summary>
		public Opcode Aload(int value) 
		{
			Opcode op = null;

			switch (value)
			{
				case 0:  op = new Aload_0();  break;

				case 1:  op = new Aload_1();  break;

				case 2:  op = new Aload_2();  break;

				case 3:  op = new Aload_3();  break;
			}
			if (op == null)
			{
				if (0 <= value && value <= 255)
				{
					op = new Aload();
					op.AddArg((byte) value);
                }
				else if (256 <= value && value <= 65535)
				{
					op = new Aload();
					op.Wide = true;
					op.AddArg((ushort) value);
                }
				else
				{
					throw new System.ArgumentException("The Aload opcode is limited to values < 65536.");
                }
			}
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to store an integer in a local. Supports variable range indexing.</summary>
		public Opcode Istore(int value) 
		{
			Opcode op = null;

			switch (value)
			{
				case 0:  op = new Istore_0();  break;

				case 1:  op = new Istore_1();  break;

				case 2:  op = new Istore_2();  break;

				case 3:  op = new Istore_3();  break;
			}
			if (op == null)
			{
				if (0 <= value && value <= 255)
				{
					op = new Istore();
					op.AddArg((byte) value);
                }
				else if (256 <= value && value <= 65535)
				{
					op = new Istore();
					op.Wide = true;
					op.AddArg((ushort) value);
                }
				else
				{
					throw new System.ArgumentException("The Istore opcode is limited to values < 65536.");
                }
			}
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to store a long in a local. Supports variable range indexing.</summary>
		public Opcode Lstore(int value) 
		{
			Opcode op = null;
			switch (value)
			{
				case 0:  op = new Lstore_0();  break;

				case 1:  op = new Lstore_1();  break;

				case 2:  op = new Lstore_2();  break;

				case 3:  op = new Lstore_3();  break;
			}
			if (op == null)
			{
				if (0 <= value && value <= 255)
				{
					op = new Lstore();
					op.AddArg((byte) value);
                }
				else if (256 <= value && value <= 65535)
				{
					op = new Lstore();
					op.Wide = true;
					op.AddArg((ushort) value);
                }
				else
				{
					throw new System.ArgumentException("The Lstore opcode is limited to values < 65536.");
                }
			}
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to store a float in a local. Supports variable range indexing.</summary>
		public Opcode Fstore(int value) 
		{
			Opcode op = null;

			switch (value)
			{
				case 0:  op = new Fstore_0();  break;

				case 1:  op = new Fstore_1();  break;

				case 2:  op = new Fstore_2();  break;

				case 3:  op = new Fstore_3();  break;
			}
			if (op == null)
			{
				if (0 <= value && value <= 255)
				{
					op = new Fstore();
					op.AddArg((byte) value);
                }
				else if (256 <= value && value <= 65535)
				{
					op = new Fstore();
					op.Wide = true;
					op.AddArg((ushort) value);
                }
				else
				{
					throw new System.ArgumentException("The Fstore opcode is limited to values < 65536.");
                }
			}
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to store a double in a local. Supports variable range indexing.</summary>
		public Opcode Dstore(int value) 
		{
			Opcode op = null;

			switch (value)
			{
				case 0:  op = new Dstore_0();  break;

				case 1:  op = new Dstore_1();  break;

				case 2:  op = new Dstore_2();  break;

				case 3:  op = new Dstore_3();  break;
			}
			if (op == null)
			{
				if (0 <= value && value <= 255)
				{
					op = new Dstore();
					op.AddArg((byte) value);
                }
				else if (256 <= value && value <= 65535)
				{
					op = new Dstore();
					op.Wide = true;
					op.AddArg((ushort) value);
                }
				else
				{
					throw new System.ArgumentException("The Dstore opcode is limited to values < 65536.");
                }
			}
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to store an object or array in a local. Supports variable range indexing.</summary>
		public Opcode Astore(int value) 
		{
        	Opcode op = null;

			switch (value)
			{
				case 0:  op = new Astore_0();  break;

				case 1:  op = new Astore_1();  break;

				case 2:  op = new Astore_2();  break;

				case 3:  op = new Astore_3();  break;
			}
			if (op == null)
			{
				if (0 <= value && value <= 255)
				{
					op = new Astore();
					op.AddArg((byte) value);
                }
				else if (256 <= value && value <= 65535)
				{
					op = new Astore();
					op.Wide = true;
					op.AddArg((ushort) value);
                }
				else
				{
					throw new System.ArgumentException("The Aload opcode is limited to values < 65536.");
                }
			}
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a nop instruction. Used for reserving space for down stream changes.</summary>
		public Opcode Nop() 
		{
        	Opcode op = new Nop();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		
		/// <summary>Emits an opcode to execute a breakpoint instruction.</summary>
		public Opcode Breakpoint() 
		{
        	Opcode op = new Breakpoint();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a pop instruction. Removes the top value from the operand stack for a size 1 operand.</summary>
		public Opcode Pop() 
		{
        	Opcode op = new Pop();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a pop2 instruction. Removes the top value from the operand stack for a size 2 operand. This is
		/// either 1 type 2 operand value or 2 type 1 operand values.</summary>
		public Opcode Pop2() 
		{
        	Opcode op = new Pop2();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a swap instruction. This only valid for 2 Cat 1 operands on the operand stack.
		/// It doesn't perform any type checking on the stack.</summary>
		public Opcode Swap() 
		{
        	Opcode op = new Swap();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
        
		/// <summary>Swaps instructions of the method being edited. No sanity checks are performed on
		/// the disparity that would be generated by this action.</summary>
		public void  InstSwap()
		{
			me.InstSwap();
		}
        /// <summary>Emits an opcode to execute an int add instruction. Values are treated as signed.</summary>
		public Opcode Iadd() 
		{
        	Opcode op = new Iadd();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a long add instruction. Values are treated as signed.</summary>
		public Opcode Ladd() 
		{
        	Opcode op = new Ladd();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a float add instruction.</summary>
		public Opcode Fadd() 
		{
        	Opcode op = new Fadd();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a double add instruction.</summary>
		public Opcode Dadd() 
		{
        	Opcode op = new Dadd();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int substract instruction. Values are treated as signed.</summary>
		public Opcode Isub() 
		{
        	Opcode op = new Isub();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a long substract instruction. Values are treated as signed.</summary>
		public Opcode Lsub() 
		{
        	Opcode op = new Lsub();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a float substract instruction.</summary>
		public Opcode Fsub() 
		{
        	Opcode op = new Fsub();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a double substract instruction.</summary>
		public Opcode Dsub() 
		{
        	Opcode op = new Dsub();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int multiply instruction. Values are treated as signed.</summary>
		public Opcode Imul() 
		{
        	Opcode op = new Imul();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a long multiply instruction. Values are treated as signed.</summary>
		public Opcode Lmul() 
		{
        	Opcode op = new Lmul();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a float multiply instruction.</summary>
		public Opcode Fmul() 
		{
        	Opcode op = new Fmul();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a double multiply instruction.</summary>
		public Opcode Dmul() 
		{
        	Opcode op = new Dmul();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int divide instruction. Values are treated as signed.</summary>
		public Opcode Idiv() 
		{
        	Opcode op = new Idiv();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a long divide instruction. Values are treated as signed.</summary>
		public Opcode Ldiv() 
		{
        	Opcode op = new Ldiv();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a float divide instruction.</summary>
		public Opcode Fdiv() 
		{
        	Opcode op = new Fdiv();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a double divide instruction.</summary>
		public Opcode Ddiv() 
		{
        	Opcode op = new Ddiv();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int remainder instruction. Values are treated as signed.</summary>
		public Opcode Irem() 
		{
        	Opcode op = new Irem();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a long remainder instruction. Values are treated as signed.</summary>
		public Opcode Lrem() 
		{
        	Opcode op = new Lrem();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a float remainder instruction.</summary>
		public Opcode Frem() 
		{
        	Opcode op = new Frem();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a double remainder instruction.</summary>
		public Opcode Drem() 
		{
        	Opcode op = new Drem();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int negation instruction. Values are treated as signed.</summary>
		public Opcode Ineg() 
		{
        	Opcode op = new Ineg();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a long negation instruction. Values are treated as signed.</summary>
		public Opcode Lneg() 
		{
        	Opcode op = new Lneg();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a float negation instruction.</summary>
		public Opcode Fneg() 
		{
        	Opcode op = new Fneg();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a double negation instruction.</summary>
		public Opcode Dneg() 
		{
        	Opcode op = new Dneg();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int shift left instruction.</summary>
		public Opcode Ishl() 
		{
        	Opcode op = new Ishl();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a long shift left instruction.</summary>
		public Opcode Lshl() 
		{
        	Opcode op = new Lshl();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int shift right instruction.</summary>
		public Opcode Ishr() 
		{
        	Opcode op = new Ishr();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a long shift right instruction.</summary>
		public Opcode Lshr() 
		{
        	Opcode op = new Lshr();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int unsigned shift right instruction.</summary>
		public Opcode Iushr() 
		{
        	Opcode op = new Iushr();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a long unsigned shift right instruction.</summary>
		public Opcode Lushr() 
		{
        	Opcode op = new Lushr();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int bitand instruction.</summary>
		public Opcode Iand() 
		{
        	Opcode op = new Iand();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a long bitand instruction.</summary>
		public Opcode Land() 
		{
        	Opcode op = new Land();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int bitor instruction.</summary>
		public Opcode Ior() 
		{
        	Opcode op = new Ior();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a long bitor instruction.</summary>
		public Opcode Lor() 
		{
        	Opcode op = new Lor();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int bitexclusive-or instruction.</summary>
		public Opcode Ixor() 
		{
        	Opcode op = new Ixor();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a long bitexclusive-or instruction.</summary>
		public Opcode Lxor() 
		{
        	Opcode op = new Lxor();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int increment instruction. Increments a local by an incval. Supports
		/// 16 bit local index range and 16 bit inc value range (wide form).</summary>
		public Opcode Iinc(int value, int incval) 
		{
        	// The short iinc form is used only when the local index is 0..255 and the increment is
        	// -128..127. Otherwise the wide form is used with 16-bit operands. For example,
        	// Iinc(300, 1) and Iinc(3, 200) both produce the wide form.
        	Opcode op = new Iinc();
			if (System.SByte.MinValue <= incval && incval <= System.SByte.MaxValue && 0 <= value && value <= 255)
			{
				op.AddArg((byte) value);
				// The cast stores the increment in two's complement, so -1 is stored as 255 and
				// iinc sign-extends it.
				op.AddArg((byte) incval);
            }
			else
			{
				op.Wide = true;
				op.AddArg((ushort) value);
				op.AddArg((ushort) incval);
            }
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		
		/// <summary>Emits an opcode to execute an int increment instruction. Increments a local by one.</summary>
		public Opcode Iinc(int value)
		{
            return this.Iinc(value, 1);
		}
		/// <summary>Emits an opcode to execute an int decrement instruction. Decrements a local by one.</summary>
		public Opcode Idec(int value)
		{
            // The decrement is an iinc by -1, which fits the short form when the local index is
            // 255 or less.
            return this.Iinc(value, - 1);
		}
		/// <summary>Emits an opcode to execute an int to long convert instruction.</summary>
		public Opcode I2l() 
		{
        	Opcode op = new I2l();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int to float convert instruction.</summary>
		public Opcode I2f() 
		{
        	Opcode op = new I2f();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int to double convert instruction.</summary>
		public Opcode I2d() 
		{
        	Opcode op = new I2d();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a long to int convert instruction.</summary>
		public Opcode L2i() 
		{
        	Opcode op = new L2i();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a long to float convert instruction.</summary>
		public Opcode L2f() 
		{
        	Opcode op = new L2f();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a long to double convert instruction.</summary>
		public Opcode L2d() 
		{
        	Opcode op = new L2d();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a float to int convert instruction.</summary>
		public Opcode F2i() 
		{
        	Opcode op = new F2i();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a float to long convert instruction.</summary>
		public Opcode F2l() 
		{
        	Opcode op = new F2l();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a float to double convert instruction.</summary>
		public Opcode F2d() 
		{
        	Opcode op = new F2d();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a double to int convert instruction.</summary>
		public Opcode D2i() 
		{
        	Opcode op = new D2i();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a double to long convert instruction.</summary>
		public Opcode D2l() 
		{
        	Opcode op = new D2l();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a double to float convert instruction.</summary>
		public Opcode D2f() 
		{
        	Opcode op = new D2f();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int to byte convert instruction. Resulting value is still an integer.</summary>
		public Opcode I2b() 
		{
        	Opcode op = new I2b();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a int to char convert instruction. Resulting value is still an integer.</summary>
		public Opcode I2c() 
		{
        	Opcode op = new I2c();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int to short convert instruction. Resulting value is still an integer.</summary>
		public Opcode I2s() 
		{
        	Opcode op = new I2s();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute compare of two long values instruction.</summary>
		public Opcode Lcmp() 
		{
        	Opcode op = new Lcmp();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		
		/// <summary>Emits an opcode to execute compare of two float values instruction (fcmpl).</summary>
		public Opcode Fcmpl() 
		{
        	Opcode op = new Fcmpl();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute compare of two float values instruction (fcmpg).</summary>
		public Opcode Fcmpg() 
		{
        	Opcode op = new Fcmpg();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute compare of two double values instruction (dcmpl).</summary>
		public Opcode Dcmpl() 
		{
        	Opcode op = new Dcmpl();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute compare of two double values instruction (dcmpg).</summary>
		public Opcode Dcmpg() 
		{
        	Opcode op = new Dcmpg();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int branch instruction. Branches to a given label
		/// if the top value on the operand stack stack is equal to zero. Range is signed 16 bits.</summary>
		public Opcode Ifeq(string label)
		{
			Opcode op = new Ifeq();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int branch instruction. Branches to a given label
		/// if the top value on the operand stack stack is not equal zero. Range is signed 16 bits.</summary>
		public Opcode Ifne(string label)
		{
			Opcode op = new Ifne();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int branch instruction. Branches to a given label
		/// if the top value on the operand stack stack is less than zero. Range is signed 16 bits.</summary>
		public Opcode Iflt(string label) 
		{
			Opcode op = new Iflt();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int branch instruction. Branches to a given label
		/// if the top value on the operand stack stack is greater than or equal to zero. Range is signed 16 bits.</summary>
		public Opcode Ifge(string label)
		{
			Opcode op = new Ifge();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int branch instruction. Branches to a given label
		/// if the top value on the operand stack stack is greater than zero. Range is signed 16 bits.</summary>
		public Opcode Ifgt(string label)
		{
			Opcode op = new Ifgt();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int branch instruction. Branches to a given label
		/// if the top value on the operand stack stack is less than or equal to zero. Range is signed 16 bits.</summary>
		public Opcode Ifle(string label)
		{
			Opcode op = new Ifle();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int compare branch instruction (if_icmpeq). Range is signed 16 bits.</summary>
		public Opcode If_icmpeq(string label)
		{
			Opcode op = new If_icmpeq();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int compare branch instruction (if_icmpne). Range is signed 16 bits.</summary>
		public Opcode If_icmpne(string label)
		{
			Opcode op = new If_icmpne();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int compare branch instruction (if_icmplt). Range is signed 16 bits.</summary>
		public Opcode If_icmplt(string label)
		{
			Opcode op = new If_icmplt();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int compare branch instruction (if_icmpge). Range is signed 16 bits.</summary>
		public Opcode If_icmpge(string label)
		{
			Opcode op = new If_icmpge();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int compare branch instruction (if_icmpgt). Range is signed 16 bits.</summary>
		public Opcode If_icmpgt(string label)
		{
			Opcode op = new If_icmpgt();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int compare branch instruction (if_icmple). Range is signed 16 bits.</summary>
		public Opcode If_icmple(string label)
		{
			Opcode op = new If_icmple();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a reference equality check instruction. Branches to a given label
		/// if the two references on the top of the stack are equal. Range is signed 16 bits.</summary>
		public Opcode If_acmpeq(string label)
		{
			Opcode op = new If_acmpeq();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a reference inequality check instruction. Branches to a given label
		/// if the two references on the top of the stack are not equal. Range is signed 16 bits.</summary>
		public Opcode If_acmpne(string label)
		{
			Opcode op = new If_acmpne();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int branch instruction. Sequences flow of control to a given label
		/// if the operand stack top value is equal to an index in the label list.</summary>
		public Opcode Tableswitch(string defaultLabel, int low, int high, string[] labels)
		{
			Opcode op = new Tableswitch();
			int cnt = 0;
			
			// Padding marks the operand area for 0..3 alignment bytes when the opcode is laid out.
			op.Padding = true;
            // Branch offsets stay as label names until PleaseRefine causes them to be resolved.
            // Switch targets use four-byte destinations.
            op.PleaseRefine = true;
            op.AddWideDestinationArg(defaultLabel);
			op.AddArg(low);
			op.AddArg(high);

			for (cnt = 0; cnt < labels.Length; cnt++)
			{
        		op.AddWideDestinationArg(labels[cnt]);
            }
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an int branch instruction. Sequences flow of control to a given label
		/// if the operand stack top value is one of the values at one indexed label list.</summary>
		public Opcode Lookupswitch(string defaultLabel, int[] offsets, string[] labels)
		{
			Opcode op = new Lookupswitch();
			int cnt = 0;
			
			op.Padding = true;
            op.PleaseRefine = true;
            op.AddWideDestinationArg(defaultLabel);
			op.AddArg(offsets.Length);
			
			for (cnt = 0; cnt < offsets.Length; cnt++)
			{
				op.AddArg(offsets[cnt]);
        		op.AddWideDestinationArg(labels[cnt]);
            }
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an get static instruction. Places the value on the operand stack
		/// of the static field on the given class.</summary>
		public Opcode Getstatic(string className, string fieldName, string descriptor)
		{
			Opcode op = new Getstatic();
			ushort ndxi = AddFieldref(className, fieldName, descriptor);
			
			op.AddArg(ndxi);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an put static instruction. Stores the value on the operand stack
		/// at the static field on the given class.</summary>
		public Opcode Putstatic(string className, string fieldName, string descriptor)
		{
			Opcode op = new Putstatic();
			ushort ndxi = 0;

			ndxi = AddFieldref(className, fieldName, descriptor);
			op.AddArg(ndxi);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an get field instruction. Places the value on the operand stack
		/// of the field on the given class.</summary>
		public Opcode Getfield(string className, string fieldName, string descriptor)
		{
            Opcode op = new Getfield();
			ushort ndxi = AddFieldref(className, fieldName, descriptor);
			
			op.AddArg(ndxi);
			me.AddOpcode(op);
			Decorate(op);
            return op;
        }
		/// <summary>Emits an opcode to execute an put field instruction. Stores the value on the operand stack
		/// at the field on the given class.</summary>
		public Opcode Putfield(string className, string fieldName, string descriptor)
		{
			Opcode op = new Putfield();
			ushort ndxi = 0;

			ndxi = AddFieldref(className, fieldName, descriptor);
			op.AddArg(ndxi);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an invokevirtual instruction. Invokes a method on the given class
		/// with the given descriptor.</summary>
		public Opcode Invokevirtual(string className, string methodName, string descriptor)
		{
			Opcode op = new Invokevirtual();
			ushort ndxi = AddMethodRef(className, methodName, descriptor);
			
			op.AddArg(ndxi);
			
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an invokespecial instruction. Invokes a method on the given class
		/// with the given descriptor.</summary>
		public Opcode Invokespecial(string className, string methodName, string descriptor)
		{
			Opcode op = new Invokespecial();
			ushort ndxi = AddMethodRef(className, methodName, descriptor);
			
			op.AddArg(ndxi);
			
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an invokestatic instruction. Invokes a method on the given class
		/// with the given descriptor.</summary>
		public Opcode Invokestatic(string className, string methodName, string descriptor)
		{
			Opcode op = new Invokestatic();
			ushort ndxi = AddMethodRef(className, methodName, descriptor);
			
			op.AddArg(ndxi);
			
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an invokeinterface instruction. Invokes a method on the given class
		/// with the given descriptor.</summary>
		public Opcode Invokeinterface(string className, string methodName, string descriptor)
		{
			// The descriptor is parsed here only to count parameters for invokeinterface's count
			// operand.
			ClassFileMethodDescriptor cfmd = new ClassFileMethodDescriptor(descriptor);
			Opcode op = new Invokeinterface();
			// The count is the number of argument slots plus one for the receiver reference. Long and
			// double parameters take two slots each. For example, "(ILjava/lang/String;)V" gives
			// 2 + 1 = 3 and "(J)V" gives 2 + 1 = 3.
			int nargs = cfmd.AllocationCount + 1;
			ushort ndxi = AddInterfaceMethodref(className, methodName, descriptor);
			
			op.AddArg(ndxi);
			op.AddArg((byte) nargs);
			// The last operand byte of invokeinterface is always 0.
			op.AddArg((byte) 0);
			
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an invokedynamic opcode together with its bootstrap method entry.</summary>
		public void Invokedynamic(string dynamicNamePart, string dynamicDescriptorPart, Foundation.BCEMethodHandleKind methodKind, string classPart, string namePart, string descriptorPart)
		{
            // invokedynamic needs class file major version 51 or higher. Older targets are
            // rejected before anything is added to the constant pool or the method.
            if (this.ce.MajorVersion < 51)   throw new PlatformNotSupportedException("The invokedynamic opcode is only supported on Java JVM 1.7 and above. You have defined a class file format emulation level of: " + this.ce.Emulation);
			
			Opcode op = new Invokedynamic();
			// This creates the NameAndType entry, the bootstrap method entry and its method
			// handle, and the InvokeDynamic pool entry, in that order, and returns the index of
			// the InvokeDynamic entry.
			ushort ndxi = AddInvokedynamicCallRef(dynamicNamePart, dynamicDescriptorPart, methodKind, classPart, namePart, descriptorPart);
			
			op.AddArg(ndxi);
			// invokedynamic carries two operand bytes after the pool index that must be zero,
			// written here as one ushort.
			op.AddArg((ushort) 0);
			
			me.AddOpcode(op);
			Decorate(op);
			
		}
		/// <summary>Emits an opcode to execute a new instruction. Creates an instance of an object.
		/// Supplies an indirect address reference the class name.</summary>
		public Opcode New(string className)
		{
			Opcode op = new New();
			ushort ndxi = AddClass(className);
			
			op.AddArg(ndxi);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an array store instruction. The opcode is chosen from the given element type.</summary>
		/// <param name="type">Type string for arrays may be 'Ljava/lang/System;' or '[Ljava/lang/System;' or 'I' or 'Z' or rather any
		/// valid type string for a java descriptor.</param>
		public Opcode Arraystore(string type)
		{
			object data = null;
			Opcode op = null;
			byte typeCode = 0;
			
			if (nlookup.ContainsKey(type))
	        {
				data = nlookup[type];
            }
			
			if (data == null)
			{
				op = new Aastore();
            }
			else
			{
				typeCode = (byte) data;
				
				switch (typeCode)
				{
					// boolean and byte arrays share bastore.
					case BOOLEAN_TYPE:  op = new Bastore();  break;

					case CHAR_TYPE:  op = new Castore();  break;

					case FLOAT_TYPE:  op = new Fastore();  break;

					case DOUBLE_TYPE:  op = new Dastore();  break;

					case BYTE_TYPE:  op = new Bastore();  break;

					case SHORT_TYPE:  op = new Sastore();  break;

					case INT_TYPE:  op = new Iastore();  break;

					case LONG_TYPE:  op = new Lastore();  break;

					default: op = new Aastore(); break;
				}
			}
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an array load instruction. The opcode is chosen from the given element type.</summary>
		/// <param name="type">Type string for arrays may be 'Ljava/lang/System;' or '[Ljava/lang/System;' or 'I' or 'Z' or rather any
		/// valid type string for a java descriptor.</param>
		public Opcode Arrayload(string type)
		{
			object data = null;
			Opcode op = null;
			byte typeCode = 0;
			
			if (nlookup.ContainsKey(type))
	        {
				data = nlookup[type];
            }
			
			if (data == null)
			{
				op = new Aaload();
            }
			else
			{
				typeCode = (byte) data;
				
				switch (typeCode)
				{
					// boolean and byte arrays share baload.
					case BOOLEAN_TYPE:  op = new Baload();  break;

					case CHAR_TYPE:  op = new Caload();  break;

					case FLOAT_TYPE:  op = new Faload();  break;

					case DOUBLE_TYPE:  op = new Daload();  break;

					case BYTE_TYPE:  op = new Baload();  break;

					case SHORT_TYPE:  op = new Saload();  break;

					case INT_TYPE:  op = new Iaload();  break;

					case LONG_TYPE:  op = new Laload();  break;

					default: op = new Aaload(); break;
				}
			}
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a new primitive array instruction. The size of the array is taken from the stack.
		/// The type must be one of the primitive array constants as defined in this class.</summary>
		public Opcode Newarray(byte type)
		{
			Opcode op = new Newarray();
			
			op.AddArg(type);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a new array instruction. Same as Newarray(byte type), but takes a java string descriptor to decode into
		/// the byte constant expected by the parent method. If the type is not a primitive will create an array of instances of 
		/// the given type.</summary> 
		public Opcode Newarray(string type)
		{
            object data = null;
			Opcode op = null;
			byte typeCode = 0;
			
			if (nlookup.ContainsKey(type))
	        {
				data = nlookup[type];
            }
			
			if (data == null)
			{
				op = this.Anewarray(type);
            }
			else
			{
				typeCode = (byte) data;
				op = this.Newarray(typeCode);
            }
            return op;
		}
		/// <summary>Emits an opcode to execute a new anewarray instruction. Creates an array of references of the given class.</summary> 
		public Opcode Anewarray(string className)
		{
			Opcode op = new Anewarray();
			ushort ndxi = AddClass(className);
			
			op.AddArg(ndxi);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an array length instruction. Places the value of the array length on the stack from
		/// an arrayref on the stack.</summary> 
		public Opcode Arraylength()
		{
			Opcode op = new Arraylength();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an athrow (throw instruction)</summary> 
		public Opcode Athrow()
		{
			Opcode op = new Athrow();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an error checking cast instruction. Checkcasts a value
		/// (top of stack) to be a given type. This is a runtime check and will throw a runtime error.</summary> 
		/// <param name="className">This may be a class name that uses the complete package qualified name in the form of 'java/lang/String' or a java
		/// descriptor string.</param>
		public Opcode Checkcast(string className)
		{
			Opcode op = new Checkcast();
			ushort ndxi = AddClass(className);
			
			op.AddArg(ndxi);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute an instance of instruction. Tests if a given reference
		/// off the stack is an instance of a given type and places 1 or 0 on the stack as the result.</summary> 
		public Opcode Instanceof(string className)
		{
			Opcode op = new Instanceof();
			ushort ndxi = AddClass(className);
			
			op.AddArg(ndxi);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a monitor enter instruction.</summary> 
		public Opcode Monitorenter()
		{
			Opcode op = new Monitorenter();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to execute a monitor exit instruction.
		/// </summary> 
		public Opcode Monitorexit()
		{
			Opcode op = new Monitorexit();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an array creation of n dimensions of a given type. The total number of arguments on the stack must 
		/// equal the number of dimensions. The pops all of the 
		/// dimensions length variables of the stack and places the newly allocated array on the stack.</summary>
		/// <param name="className">Array descriptor starting with '[' or an element type that is decoded with the given dimensions.</param>
		public Opcode Multianewarray(string className, int dim)
		{
			Opcode op = null;
			ushort ndxi = 0;
            string cname = className;

            // A name that does not start with '[' is turned into an array descriptor of dim
            // dimensions. A name that already starts with '[' is used as given.
            if (!className.StartsWith("[")) cname = Foundation.DescriptorUtilities.Decode(className, dim);
			op = new Multianewarray();
			ndxi = AddClass(cname);

            op.AddArg(ndxi);
            // The dimension count is written as one byte, so values above 255 wrap.
            op.AddArg((byte)dim);
            me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to an ifnull instruction. Branches to the given label
		/// if the refence at the top of the stack is null. Removes the reference from the stack.</summary>
		public Opcode Ifnull(string label)
		{
			Opcode op = new Ifnull();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to an ifnonnull instruction. Branches to the given label
		/// if the refence at the top of the stack is not null. Removes the reference from the stack.</summary>
		public Opcode Ifnonnull(string label)
		{
			Opcode op = new Ifnonnull();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode to an ret instruction. Returns to the address held in the given local variable.</summary>
		public Opcode Ret(int value)
		{
			Opcode op = new Ret();
			
			if (0 <= value && value <= 255)
			{
				op.AddArg((byte) value);
            }
			else if (256 <= value && value <= 65535)
			{
				op.Wide = true;
				op.AddArg((ushort) value);
            }
			else
			{
				throw new System.ArgumentException("The Ret opcode is limited to values < 65536.");
            }
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode that duplicates the top most element of the operand stack (category 1)</summary>
		public Opcode Dup()
		{
			Opcode op = new Dup();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode that duplicates the top most element of the operand stack (category 1) and inserts the value two
		/// value below the stack top.</summary>
		public Opcode Dup_x1()
		{
			Opcode op = new Dup_x1();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode that duplicates the top most element of the operand stack (category 1) and inserts the value three
		/// value below the stack top.</summary>
		public Opcode Dup_x2()
		{
			Opcode op = new Dup_x2();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode that duplicates the top most category 2 element of the operand stack onto the stack top.</summary>
		public Opcode Dup2()
		{
			Opcode op = new Dup2();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode that duplicates the top most category 2 element of the operand stack and inserts the values three
		/// value below the stack top.</summary>
		public Opcode Dup2_x1()
		{
			Opcode op = new Dup2_x1();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
		/// <summary>Emits an opcode that duplicates the top most category 2 element of the operand stack and inserts the values four
		/// value below the stack top.</summary>
		public Opcode Dup2_x2()
		{
			Opcode op = new Dup2_x2();
			me.AddOpcode(op);
			Decorate(op);
            return op;
		}
        /// <summary>Returns a handle to a method editor currently being edited by the AssemblyTool</summary>
        public MethodEditor MethodEditor
        {
            get { return this.me; }
        }
        /// <summary>Returns a handle to the last opcode added to the AssemblyTool</summary>
        public Opcode LastAdded
        {
            get { return this.lastAdded; }
        }

        /// <summary>
        /// Adds a Methodref entry built from the given class, method and descriptor, and returns
        /// the index that AddConstant reports, cast to ushort.
        /// </summary>
        ushort AddMethodRef(string className, string methodName, string descriptor)
		{
			MethodReferencePoolEntry mrpe = new MethodReferencePoolEntry();
			ushort ndxi =0;

			mrpe.ClassName = className;
			mrpe.Name = methodName;
			mrpe.Type = descriptor;
			ndxi = (ushort) ce.AddConstant(mrpe);
            return ndxi;
		}
		/// <summary>
		/// Builds an InterfaceMethodref in the same way, as invokeinterface requires.
		/// </summary>
		ushort AddInterfaceMethodref(string className, string methodName, string descriptor)
		{
			InterfaceMethodReferencePoolEntry imrpe = new InterfaceMethodReferencePoolEntry();
			ushort ndxi = 0;

			imrpe.ClassName = className;
			imrpe.Name = methodName;
			imrpe.Type = descriptor;
			ndxi = (ushort) ce.AddConstant(imrpe);
            return ndxi; 
		}
		
		/// <summary>
		/// The InvokeDynamic entry holds both the pool index of its NameAndType and the object
		/// itself. The NameAndType must be added to the pool first so that its index is known.
		/// </summary>
		ushort AddInvokedynamicCallRef(string dynamicCall, string dynamicDescriptor, Foundation.BCEMethodHandleKind methodKind, string bootClassName, string bootName, string bootDescriptor)
		{
			InvokeDynamicPoolEntry idpe = new InvokeDynamicPoolEntry();
			NameAndTypePoolEntry natpe = new NameAndTypePoolEntry();
			ushort natndx = 0;
			
            natpe.Name = dynamicCall;
            natpe.Type = dynamicDescriptor;
            natndx = (ushort) ce.AddConstant(natpe);
            idpe.NameAndTypeIndex = natndx;
            idpe.NameAndType = natpe;

            // The bootstrap index refers to the class's bootstrap method table, not to the
            // constant pool.
            idpe.BootstrapMethodIndex = AddBootstrapEntry(methodKind, bootClassName, bootName, bootDescriptor);
			
			return (ushort) ce.AddConstant(idpe);
		}
		
		/// <summary>
		/// Builds a method handle for the bootstrap method and appends it to the bootstrap method
		/// table. Only REF_invokeStatic is accepted. Every other kind throws NotSupportedException
		/// before the method handle is added to the pool.
		/// </summary>
		ushort AddBootstrapEntry(Foundation.BCEMethodHandleKind methodKind, string bootClassName, string bootName, string bootDescriptor)
		{
			BootstrapMethodTableEntry bmte = new BootstrapMethodTableEntry();
			MethodHandlePoolEntry mhpe = new MethodHandlePoolEntry();
			PoolEntry pe = null;
			ushort poolNdx = 0;
			ushort ndx = 0;
			
			if (ce.Verbose)
			{
				System.Console.Out.WriteLine("Bootstrap Class Name           : " + bootClassName);
				System.Console.Out.WriteLine("Item Name (Method/Field)       : " + bootName);
				System.Console.Out.WriteLine("Item Descriptor (Method/Field) : " + bootDescriptor);
			}
			
			mhpe.ReferenceKind = methodKind;
			
			switch (methodKind)
			{
				case Foundation.BCEMethodHandleKind.REF_invokeStatic:

					MethodReferencePoolEntry mrpe = new MethodReferencePoolEntry();
					mrpe.ClassName = bootClassName;
					mrpe.Name = bootName;
					mrpe.Type = bootDescriptor;
					// The Methodref is added first, so that its pool index can be stored in the
					// method handle before the handle itself is added.
					poolNdx = (ushort) ce.AddConstant(mrpe);
					pe = mrpe;
							
					break;
				
				case Foundation.BCEMethodHandleKind.REF_newInvokeSpecial:

					throw new NotSupportedException("This reference kind is not supported by the Glass framework at this time. More research will need to be done to see what is required to support it. Only REF_invokeStatic is supported currently.");
					
				default:

					throw new NotSupportedException("This reference kind is not supported by the Glass framework.");
					
			}
			
			mhpe.Reference = pe;
			mhpe.ReferenceIndex = poolNdx;
			ndx = (ushort) ce.AddConstant(mhpe);
			bmte.MethodRefIndex = ndx;
			
			// Returns the table position of the new bootstrap entry, cast to ushort.
			return (ushort) ce.AddBootstrapTableEntry(bmte);
		}
		/// <summary>
		/// Adds a Fieldref for the given class, field and descriptor, and returns its pool index.
		/// </summary>
		ushort AddFieldref(string className, string fieldName, string descriptor)
		{
			FieldReferencePoolEntry frpe = new FieldReferencePoolEntry();
			ushort ndxi = 0;

			frpe.ClassName = className;
			frpe.Name = fieldName;
			frpe.Type = descriptor;
			ndxi = (ushort) ce.AddConstant(frpe);
            // The Local flag and ClassIndex are set only after AddConstant has already returned.
            // Any effect they have depends on how the pool entry is used later, not on this call.
            if (className.Equals(ce.ClassName))
			{
				frpe.Local = true;
				frpe.ClassIndex = ce.ThisClassIndex;
			}
            return ndxi;
		}
		/// <summary>
		/// Adds a Class entry for the given name and returns its pool index for new, anewarray,
		/// checkcast, instanceof and multianewarray.
		/// </summary>
		ushort AddClass(string className)
		{
			ClassPoolEntry cpe = new ClassPoolEntry();
			ushort ndxi = 0;

			cpe.ClassName = className;
			ndxi = (ushort) ce.AddConstant(cpe);
            return ndxi;
		}
		/// <summary>
		/// Applies the pending label and line number to the opcode just added, then clears both.
		/// Every emitting method calls this right after AddOpcode, so PointLabel and
		/// PointLineNumber affect only the next opcode. LastAdded is also updated here, so
		/// PostPointLabel targets this same opcode.
		/// </summary>
		void  Decorate(Opcode current)
		{
            this.lastAdded = current;
			if (label != null)
			{
				current.AddLabel(label);
            }
			if (lineNumber >= 0)
			{
				current.LineNumber = lineNumber;
            }
			// The pending label and line number are reset after every emitted opcode, so a label
			// pointed once never carries over to a second instruction.
			label = null;
			// NOLINE is the same value the field starts with, so after each opcode the line-number
			// state is back to its initial value.
			lineNumber = Opcode.NOLINE;
		}
	}
}
