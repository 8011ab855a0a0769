using System;
using System.Collections.Generic;
using System.Text;

namespace RENSAREN.VALMELOR.LookingGlass {
	/// <summary>
	/// Class coupling a static constant definition samples to be used in the introduction
	/// to constants in method segment logic.
	/// </summary>
	public class ConstantWrapper {
		private Object value;
		private Class valuesClass;

		public ConstantWrapper(Object value, Class valuesClass) {
			this.value = value;
			this.valuesClass = valuesClass;
		}

		public override string ToString() {
			Object vhold = value;
			// A null value prints as "null" instead of throwing.
			if(vhold==null) {
				vhold = "null";
			}
			return vhold.ToString();
		}

		public Object Value {
			get {
				return this.value;
			}
			set {
				this.value = value;
			}
		}

		public Class ValuesClass {
			get {
				return this.valuesClass;
			}
			set {
				this.valuesClass = value;
			}
		}
	}

	/// <summary>
	/// Defines a symbolic enumerated value constant by name.
	/// </summary>
	public class EnumId {
		public EnumId(){
		}

		/// <summary>
		/// Gets and sets the origin class that defines this item.
		/// </summary>
		public ClassId ClassId {
			get;
			set;
		}

		/// <summary>
		/// Gets and sets the item name as found in the origin.
		/// </summary>
		public string Name {
			get;
			set;
		}

		/// <summary>
		/// Creates a standard single formatted string that represents an '<c>enum</c>' in
		/// the normalized external-form with the type identity defining this, followed by
		/// the separator ':', followed by the constant name.
		/// </summary>
		/// <example><c>com.example.jvm.ClassVersion:J2SE_6</c></example>
		/// <returns></returns>
		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			// The format is the full class name, a ':' and the constant name.
			sb.Append(this.ClassId.FullClassName);
			sb.Append(":");
			sb.Append(this.Name);
			return sb.ToString();
		}

		/// <summary>
		/// Parses the representation (a string object form) of this data into enumerated values
		/// to fill out the information in a class type constant and a name.
		/// </summary>
		/// <param name="representation">the canonical form produces from <c>ToString()</c></param>
		public void Parse(string representation){
			string[] parts = representation.Split(':');
			// Text that does not split into exactly two parts leaves the existing values
			// unchanged.
			if(parts.Length==2) {
				ClassId =  new ClassId(parts[0]);
				this.Name  = parts[1];
			}
		}
	}

	/// <summary>
	/// Assigns a class name type, and an internal class structure definition under
	/// possible normal form and external representation.
	/// </summary>
	public class ClassId {
		private string fullClassName;
		/// <summary>
		/// -1 marks a name with no nested part; Nested depends on it.
		/// </summary>
		private int nestedIndex = -1;
		private List<int> nestedIndexes = new List<int>();

		private ClassId() {
		}

		/// <summary>
		/// Constructs a class identifier that identifies the type that this refers to
		/// uniquely within a virtual machine execution instance.
		/// </summary>
		/// <param name="fullClassName">the name of the referenced class</param>
		public ClassId(string fullClassName) {
			this.fullClassName = fullClassName;
		}

		/// <summary>
		/// Constructs a class identifier that identifies the type that this refers to
		/// uniquely within a virtual machine execution instance.
		/// </summary>
		/// <param name="clazz">the object stores the referenced class</param>
		public ClassId(Class clazz) {
			this.fullClassName = clazz.Name;
		}

		/// <summary>
		/// Creates a class identifier instance from a system definition provided in
		/// an internal JVM class format.
		/// </summary>
		/// <param name="internalDefinition"></param>
		/// <returns></returns>
		public static ClassId FromInternal(string internalDefinition){
			// Creating through the setter records '$' positions so nested names can be rebuilt
			// later.
			return new ClassId(){
				InternalClassName = internalDefinition
			};
		}

		/// <summary>
		/// Gets and sets the entire name of the referenced class.
		/// </summary>
		public string FullClassName {
			get {
				return this.fullClassName;
			}
			set {
				this.fullClassName = value;
			}
		}

		/// <summary>
		/// Gets and sets the type, if valid to this name.
		/// </summary>
		public string InternalClassName {
			get {
				string name = GlassUtils.InternalClassName(fullClassName);
				if(Nested) {
					StringBuilder sb = new StringBuilder(name);
					foreach(int ll in nestedIndexes) {
						// The stored '$' positions are replaced in the internal name; positions
						// past the end are skipped.
						if(ll < sb.Length) {
							sb[ll] = '$';
						}
					}
					name = sb.ToString();
				}
				return name;
			}
			set {
				string cvalue = value;
				// Positions are recorded before '$' is replaced, so "a/B$C" records position 3 and
				// stores "a.B.C".
				nestedIndexes = new List<int>();
				if(cvalue.Contains("$")) {
					for(int xc=0;xc<cvalue.Length;xc++) {
						if(cvalue[xc]=='$'){
							nestedIndexes.Add(xc);
						}
					}
					// Only the last '$' is used for SimpleName and NestedName.
					nestedIndex = cvalue.LastIndexOf('$');
					cvalue = cvalue.Replace('$','/');
				}
				else {
					nestedIndex=-1;
				}
				// The stored full name uses '.' in place of '$', so nesting survives only through
				// the recorded positions.
				this.fullClassName = GlassUtils.ExternalClassName(cvalue);
			}
		}


		/// <summary>
		/// Determines if this class name id is nested.
		/// </summary>
		public bool Nested {
			get {
				bool nest = false;
				if(this.nestedIndex>=0) {
					nest=true;
				}
				return nest;
			}
		}
	
		/// <summary>
		/// Gets the field form of the namespace, serving both as the internal and tracking that
		/// this is referencing a slot value.
		/// </summary>
		public string AsFieldDescriptor {
			get {
				// For "java.lang.String" this gives "Ljava/lang/String;".
				return "L"+this.InternalClassName+";";
			}
		}

		/// <summary>
		/// Gets the sub path form available for the system for normalized subpath resolution
		/// needed by a class loader.
		/// </summary>
		public string NormalSubpath {
			get {
				char sep = System.IO.Path.DirectorySeparatorChar;
				// The path uses the platform separator and the nested '$' form, matching class
				// file names on disk.
				return this.InternalClassName.Replace('/', sep) + ".class";
			}
		}

		/// <summary>
		/// Gets the name of the internal member field holding the class cache that these
		/// types sometimes employ.
		/// </summary>
		public string InternalAccessField {
			get {
				// Every '/' becomes '$', so "java/lang/String" gives "class$java$lang$String".
				String internalName = this.InternalClassName.Replace('/','$');
				return "class$" + internalName;
			}
		}

		/// <summary>
		/// Gets the simple name of this declared type.
		/// </summary>
		public string SimpleName {
			get { 
				string useName = fullClassName;
				if(this.Nested) {
					// For a nested name, the text before the last '$' position is used, so the
					// outer class's simple name is returned.
					useName = fullClassName.Substring(0,nestedIndex);
				}
				return GlassUtils.FindSimpleClassName(useName);
			}
		}

		/// <summary>
		/// Gets the nested name of the class, otherwise <c>String.Empty</c> if the nested
		/// is not distinct.
		/// </summary>
		public string NestedName {
			get {
				string nest = string.Empty;
				if(this.Nested) {
					// Returns the text after the last '$' position, for example "C" from "a.B.C".
					nest = fullClassName.Substring(nestedIndex+1);
				}
				return nest;
			}
		}
	}
}
