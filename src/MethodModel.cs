using RENSAREN.VALMELOR.LookingGlass;

namespace RENSAREN.VALMELOR.LookingGlass
{
	using System.Collections.Generic;
	using System;
	using System.Text;
	using System.Linq;
	using System.Xml.Serialization;

	using RENSAREN.VALMELOR.LookingGlass;
	using RENSAREN.VALMELOR.LookingGlass;


	// **************************************************************************
	// **************************************************************************
	// **************************************************************************
	// **************************************************************************
	// **************************************************************************
	// **************************************************************************
	// **************************************************************************
	// method model class
	// **************************************************************************
	// **************************************************************************
	// **************************************************************************
	// **************************************************************************
	// **************************************************************************
	// **************************************************************************


	public class MethodModel : Entity {

		#region member variables

		// state information
		internal MethodDescriptor mdesc = new MethodDescriptor("()V");
		/// <summary>
		/// Mirrors the names of the Parameter variables. It is rebuilt by CalculateVariables and
		/// SynchVariablesToParms.
		/// </summary>
		internal List<string> parmNames = new List<string>();
		private bool constructor = false;
		private bool					staticInitializer = false;
		private CodeBlock block = null;
		private List<string> throwns = new List<string>();
		private List<VariableModel> variables = new List<VariableModel>();
		/// <summary>
		/// Indexes the variables by name and scope. It has to change together with the variables
		/// list on every add, replace and remove.
		/// </summary>
		private Dictionary<VariableKey, VariableModel> vmap = new Dictionary<VariableKey, VariableModel>();


		#endregion
		
		// **************************************************************************
		// **************************************************************************
		// constructors and public methods
		// **************************************************************************
		// **************************************************************************

		#region constructors and public methods

		public MethodModel()
		{
			FieldType = false;
			this.MethodSignature = new MethodSignature();
		}

		public void AutoAllocate()
		{
			AutoAllocate(null);
		}

		public void AutoAllocate(List<AssemblyMessage> messages)
		{
			if (block != null)
			{
				// Without a code block there is nothing to allocate, and the call does nothing.
				block.AutoAllocate(this, messages);
			}
		}

		public void SpecifyThisVariableType(ClassModel cm)
		{
			SpecifyThisVariableType(cm.ClassName);
		}

		public void SpecifyThisVariableType(string fullClassName)
		{
			// 1. Only attempt to execute this behavior if the method is non-static.
			// 
			if (Static == false)
			{
				// 2. If the 'this' variable has been correctly associated with this method, then
				// perform the request.
				// 
				var thisVariable = ThisVariable;

				if (thisVariable != null)
				{
					// The type is written in descriptor form: "L", the internal class name, then
					// ";".
					thisVariable.Descripter = new BaseDescriptor(string.Format("L{0};", GlassUtils.InternalClassName(fullClassName)));
				}
			}
		}

		public void AddVariable(VariableModel variable)
		{
			// 1. Attempt to detect invalid use of this method and throw
			// reasonable exceptions concerning the misues.
			// 
			if (variable == null)
			{
				throw new NullReferenceException("There was no variable model passed to the AddVariable method (null reference).");
			}

			if (string.IsNullOrEmpty(variable.Name))
			{
				throw new InvalidOperationException("The variable name must be defined for this operation.");
			}

			// Both the name 'this' and the This type are reserved. The 'this' variable is managed
			// only by this class.
			if (variable.Name.Equals("this") || (variable.VariableType == VariableType.This))
			{
				throw new InvalidOperationException("The variable name 'this' is reserved by this variable management for the method.");
			}

			// 2. In the case where the method is non-static and the 'this'
			// variable is not present yet, create it, insert it as the first
			// entry of the variables and map it by its key.
			// 
			if (Static == false)
			{
				if (HasThis() == false)
				{
					var thisVariable = new VariableModel();

					thisVariable.VariableType = VariableType.This;
					if (ContainingClassModel != null)
					{
						thisVariable.Descripter = new BaseDescriptor(string.Format("L{0};", GlassUtils.InternalClassName(ContainingClassModel.ClassName)));
					}
					else
					{
						thisVariable.Descripter = new BaseDescriptor("Ljava/lang/Object;");
					}
					// 'this' always goes to index 0, slot 0. AdjustThisVariable and later
					// auto-assigned ids rely on that position. Every existing Id moves up one.
					foreach (var vm in variables)
					{
						vm.Id++;
					}
					variables.Insert(0, thisVariable);
					vmap[thisVariable.Key] = thisVariable;
				}
			}

			// 3. Perform a different operation based upon the variab
			// manageemnt of the variable model.
			// First handle the scenario where the variable ID is
			// automatically management based upon its positioning with
			// respect to its neighbours in the variable set.
			// Now perform the second form, where the developer is
			// explicity managing the ID of the variable directly
			// in either the XML, or some through the assembly API.
			// All we need to perform is simlpy to drop the variable
			// into its position based upon the ID and keep and
			// acceptable attribute as to where the variable information
			// is stored.
			// 
			if (variable.AutoAssignId == true)
			{
				// When the method is non-static, 'this' was inserted above, so the list is never
				// empty here and auto ids start after slot 0.
				if (variables.Count > 0)
				{
					// Assumption is that the last variable found inside the array list is the last method
					// variable to created or declared.  Which means this would semantically place the new
					// variable inside the array list at the expected location of the Id, no matter how many
					// additional values are required by the underlying variable types.
					var cvm = variables[variables.Count - 1];
					// The next free slot follows the last variable's slots. If the last variable
					// has Id 3 and allocates 2 slots, the new variable gets Id 5.
					variable.Id = cvm.Id + cvm.Descripter.AllocationCount;
				}
				else
				{
					variable.Id = 0;
				}
				variables.Add(variable);
				vmap[variable.Key] = variable;
			}
			else
			{
				// 4. Attempt to locate the variable object already in place
				// in the variable list that has the same Id as the variable
				// being requested for addition.
				// - 4.1 At the point, we have found the location where the 
				//	referenced variable Id has been located and the value at the
				//	position inside the variable set has not been overwritten
				//	with the Id defined by the variable object being passed in
				//	as a parameter to the method.
				// - 4.2 Remove the mapping for the variable at this index.
				// - 4.3 Overwrite the variable reference in the variable set
				// to the new variable being passed into this method.
				// - 4.4 Add the name linking the newly placed variable into
				// the variable set at the place where we performed our match.
				// - 4.5 Indicate to the logic that we have succesfully added
				// the variable and we do not need to exercise any other
				// logic since the algorothim is guarenteed to have
				// one or zero variables with the same Id, and because we found
				// one in this case, we are done.
				// 
				int x = 0;
				var append = true;

				// A parameter or 'this' holds its slot alone, so the first match is the only one.
				// Replacing in place keeps the variable's position, and so its order among the
				// parameters. Locals with disjoint ranges may share a slot, so a local is added.
				for (x = 0; x < variables.Count && variable.VariableType != VariableType.Local; x++)
				{
					if (variables[x].Id == variable.Id)
					{
						var oldKey = variables[x].Key;

						vmap.Remove(oldKey);
						variables[x] = variable;
						vmap[variable.Key] = variable;
						append = false;
						break;
					}
				}

				// 5. If after checking for the variable object inside the 
				// variable set with related values of the variable being added
				// we could not find anything, then attempt to add the variable
				// as though it was added by nature of just having a double
				// wired auto assign to it.
				// 
				if (append == true)
				{
					// No variable holds this Id, so it is appended at the end. This can leave the
					// list out of Id order.
					variables.Add(variable);
					vmap[variable.Key] = variable;
				}
			}

			// 6. Synchronize the method descriptor parameters and parameter
			// names with the parameter variables.
			// 
			SynchVariablesToParms();

		}

		public void RemoveVariable(VariableModel variable)
		{
			int x = -1;

			// 1. Perform basic checking to see if the method is being
			// used in direct violation of what is expected by usage
			// guidelines.
			// 
			if (variable == null)
			{
				throw new NullReferenceException("There was no variable model passed to the RemoveVariable method (null reference).");
			}

			if (string.IsNullOrEmpty(variable.Name))
			{
				throw new InvalidOperationException("The variable name must be defined for this operation.");
			}

			if (variable.Name.Equals("this"))
			{
				throw new InvalidOperationException("The variable name 'this' is reserved by this variable management for the method.");
			}

			// Find the variable to remove and remove it from the variables.
			for (int	i = 0; i < variables.Count; i++)
			{
				// The match is by Id and by name and scope, since locals of disjoint ranges may
				// share an Id.
				if (variables[i].Id == variable.Id && variables[i].Key.Equals(variable.Key))
				{
					var oldKey = variables[i].Key;

					vmap.Remove(oldKey);
					x = i;
					break;
				}
			}

			// 4. If we cannot locate the variable to remove, indicate an 
			// inconsistency exception and exit the method at this point.
			// 
			if (x == -1)
			{
				throw new InvalidOperationException("The variable name '" + variable.Name + "' could not be removed because the Id could not be located inside the existing variables list.");
			}

			// 2. Remove the variable from the method variables and
			// synchrnonize parameters accordingly so everthing is
			// strictly consistent with the contents of the method
			// model.
			// 
			variables.RemoveAt(x);
			SynchVariablesToParms();
		}

		public VariableModel GetVariable(VariableKey key)
		{
			VariableModel result = null;

			// Lookups use VariableKey equality, so a null name never matches, and a name with a
			// different scope is a separate entry.
			if (vmap.ContainsKey(key))
			{
				result = vmap[key];
			}

			return result;
		}

		public VariableModel GetVariable(string name)
		{
			return GetVariable(new VariableKey(name));
		}


		public VariableModel GetVariable(string name, int scope)
		{
			return GetVariable(new VariableKey(name, scope));
		}

		/// <summary>
		/// If a variable with the specified name and scope exists for this
		/// method model, then it is returned, otherwise a new variable model
		/// is created, initiated with the indicated parameters and returned.
		/// (In the case where the variable cannot be pulled, and the variable
		/// must be created, the variable is also added to the method model.)
		/// This method is eqivalent to performing a
		/// <code>getVariable(name, scope)</code> method call, but using
		/// a constructor and <code>addVariables</code> method call in the case
		/// where the variable cannot be found.
		/// </summary>
		/// <exception cref="VariableModelPullException">
		/// in the case where a variable model was located, but could not
		/// be consumed since the parameters do not match the variable's type
		/// specific information
		/// </exception>
		public VariableModel PullVariable(string name, int scope, VariableType vt, BaseDescriptor desc, VariableSignature sig = null)
		{
			// The lookup is by name and scope only. Type, descriptor and signature are checked
			// only after a match is found.
			var result = GetVariable(name, scope);

			if (result == null)
			{
				result = new VariableModel();
				result.Name = name;
				result.Scope = scope;
				result.VariableType = vt;
				result.Descripter = desc;
				result.Signature = sig;
				AddVariable(result);
			}
			else
			{
				// Since the variable already exists, check its state
				// to ensure the type info matches, otherwise raise an
				// exception since it cannot be consumed.
				if (result.VariableType != vt)
				{
					throw new VariableModelPullException(
						"The variable type for the existing variable model does not match the supplied variable type.");
				}
				// The existing variable must have a descriptor here, or this call throws.
				if (result.Descripter.Equals(desc) == false)
				{
					throw new VariableModelPullException(
						"The variable descriptor for the existing variable model " +
						"does not match the supplied variable descriptor.");
				}
				// A null sig skips the signature check, so any existing signature is accepted.
				if (sig != null)
				{
					if (result.Signature == null || result.Signature.Equals(sig) == false)
					{
						throw new VariableModelPullException(
							"The variable signature for the existing variable model " +
							"does not match the supplied variable signature.");
					}
				}
			}

			return result;
		}

		/// <summary>
		/// If a variable with the specified name and scope <code>0</code>
		/// exists for this
		/// method model, then it is returned, otherwise a new variable model
		/// is created, initiated with the indicated parameters and returned.
		/// (In the case where the variable cannot be pulled, and the variable
		/// must be created, the variable is also added to the method model.)
		/// This method is eqivalent to performing a
		/// <code>getVariable(name, 0)</code> method call, but using
		/// a constructor and <code>addVariables</code> method call in the case
		/// where the variable cannot be found.
		/// </summary>
		/// <exception cref="VariableModelPullException">
		/// in the case where a variable model was located, but could not
		/// be consumed since the parameters do not match the variable's type
		/// specific information
		/// </exception>
		public VariableModel PullVariable(string name, VariableType vt, BaseDescriptor desc, VariableSignature sig = null)
		{
			return PullVariable(name, 0, vt, desc, sig);
		}

		/// <summary>
		/// If a variable with the specified name and scope <code>0</code>
		/// exists for this
		/// method model, then it is returned, otherwise a new variable model
		/// is created, initiated with the indicated parameters and returned.
		/// (In the case where the variable cannot be pulled, and the variable
		/// must be created, the variable is also added to the method model.)
		/// This method is eqivalent to performing a
		/// <code>getVariable(name, 0)</code> method call, but using
		/// a constructor and <code>addVariables</code> method call in the case
		/// where the variable cannot be found.
		/// </summary>
		/// <exception cref="VariableModelPullException">
		/// in the case where a variable model was located, but could not
		/// be consumed since the parameters do not match the variable's type
		/// specific information
		/// </exception>
		public VariableModel PullVariable(string name, VariableType vt, BaseDescriptor desc)
		{
			return PullVariable(name, 0, vt, desc, null);
		}

		/// <summary>
		/// Retrieves the variable with the specified id.  If no variable
		/// has that id then <code>null</code> is returned.
		/// </summary>
		public VariableModel GetVariable(int id)
		{
			VariableModel result = null;

			foreach (var variable in variables)
			{
				if (variable.Id == id)
				{
					result = variable;
					break;
				}
			}

			return result;
		}


		// **********************************************************************
		// **********************************************************************
		// provided for backwards compatibility & convience
		// **********************************************************************
		// **********************************************************************


		[Obsolete("This method is deprecated. It is better to use the more detailed VariableModel API facilities.")]
		public void AddParameterDescriptor(string parmdesc)
		{
			mdesc.AddParameter(parmdesc);
		}
		[Obsolete("This method is deprecated. It is better to use the more detailed VariableModel API facilities.")]
		public void AddParameterName(string name)
		{
			parmNames.Add(name);
		}
		[Obsolete("This method is deprecated. It is better to use the more detailed VariableModel API facilities.")]
		public void ClearParameterDescriptors()
		{
			mdesc.ClearParameters();
		}
		[Obsolete("This method is deprecated. It is better to use the more detailed VariableModel API facilities.")]
		public void ClearParameterNames()
		{
			parmNames.Clear();
		}

		public void AddThrows(string throwsName)
		{
			throwns.Add(throwsName);
		}
		public void ClearThrows()
		{
			throwns.Clear();
		}
		
		#endregion
		
		#region serialized properties
		
		[XmlIgnore]
		public string FullReturnsType
		{
			get
			{
				return GlassUtils.FindFieldSourceView(ReturnsTypeDescriptor);
			}
		}
		// **********************************************************************
		// various overrides: hashcode, equality, modifiers
		// **********************************************************************

		public override bool Equals(object obj)
		{
			var result = false;
			MethodModel mm = null;
			// require both Descriptor and JVMName
			
			if (obj is MethodModel)
			{
				mm = (MethodModel)obj;

				// Two methods are equal when their JVM names and descriptors match, so two
				// constructors compare as "<init>" with their descriptors. Modifiers, throws and
				// code are ignored.
				if (mm.JVMName.Equals(JVMName) && mm.Descriptor.Equals(Descriptor))
				{
					result = true;
				}
			}

			return result;
		}
		
		/// <summary>
		/// Renders the source view, then the code block wrapped in "{&lt;" and "&gt;}" with stack
		/// size, local count, instructions and exception handlers. A method without a block ends
		/// with ";".
		/// </summary>
		public override string ToString()
		{
			var idx = 0;
			var count = 0;
			var temp = new StringBuilder();
			List<ExceptionHandlerModel> xhandlers = null;

			temp.Append("    ");
			temp.Append(SourceView);
			if (block != null)
			{
				xhandlers = block.ExceptionHandlers;

				temp.AppendLine();
				temp.Append("    {<");
				temp.AppendLine();
				
				temp.Append("        .stack ");
				temp.Append(block.StackSize);
				temp.AppendLine();
				
				temp.Append("        .locals ");
				temp.Append(block.LocalAllocation);
				temp.AppendLine();

				count = block.Count;
				for (idx = 0; idx < count; idx++)
				{
					temp.Append("        ");
					temp.Append(block[idx]);
					temp.AppendLine();
				}

				count = xhandlers.Count;
				for (idx = 0; idx < count; idx++)
				{
					temp.Append("        ");
					temp.Append(xhandlers[idx]);
					temp.AppendLine();
				}

				temp.Append("    >}");
			}
			else
			{
				temp.Append(";");
			}
			
			return temp.ToString();
		}
		
		public override int GetHashCode()
		{
			// Uses the same JVM name and descriptor that Equals compares.
			return (JVMName ?? string.Empty).GetHashCode() ^ (Descriptor ?? string.Empty).GetHashCode();
		}

		public override string RenderModifiersString(string sepStr)
		{
			bool found = false;
			// The base modifiers come first. The method-only modifiers follow in a fixed order,
			// separated by sepStr only when something has already been written.
			var buffer = new StringBuilder(base.RenderModifiersString(sepStr));
			if (buffer.Length > 0)
			{
				found = true;
			}

			if (Abstract)
			{
				if (found)
				{
					buffer.Append(sepStr);
				}
				buffer.Append("abstract");
				found = true;
			}
			if (Synchronized)
			{
				if (found)
				{
					buffer.Append(sepStr);
				}
				buffer.Append("synchronized");
				found = true;
			}
			if (Native)
			{
				if (found)
				{
					buffer.Append(sepStr);
				}
				buffer.Append("native");
				found = true;
			}
			if (Strict)
			{
				if (found)
				{
					buffer.Append(sepStr);
				}
				buffer.Append("strict");
				found = true;
			}
			// vararg is printed only when Direct is also set.
			if (Vararg && Direct)
			{
				if (found)
				{
					buffer.Append(sepStr);
				}
				buffer.Append("vararg");
				found = true;
			}
			if (Bridge)
			{
				if (found)
				{
					buffer.Append(sepStr);
				}
				buffer.Append("bridge");
				found = true;
			}
			if (Mandated)
			{
				if (found)
				{
					buffer.Append(sepStr);
				}
				buffer.Append("mandated");
				found = true;
			}

			return buffer.ToString();
		}

		/// <summary>
		/// This compares name, descriptor and constructor only. Constructors compare as
		/// "&lt;init&gt;" whatever their Name holds, and a null name is treated as empty.
		/// </summary>
		public bool FunctionalDupSignatureEquals(MethodModel other)
		{
			var result = false;

			// 1. If the other object is non-null, take the names from both
			// objects, treating missing names as empty strings.
			// 
			if (other != null)
			{
				var tName = Name;
				var oName = other.Name;

				if (tName == null)
				{
					tName = string.Empty;
				}

				if (oName == null)
				{
					oName = string.Empty;
				}

				// 2. If this method model is a constructor, then use the common name
				// for a constructor model.
				// 
				if (Constructor == true)
				{
					tName = "<init>";
				}

				if (other.Constructor == true)
				{
					oName = "<init>";
				}

				// 3. Check out if the name, descriptor and constructor flag
				// are equivalent on both objects.  (Does not consider static, exceptions, 
				// hash codes, modifiers, comments).
				// 
				if (tName.Equals(oName) && Descriptor.Equals(other.Descriptor) &&
					Constructor == other.Constructor)
				{
					result = true;
				}
			}

			// 4. Return the result of the operation to the caller since we are
			// done.
			// 
			return result;
		}

		#endregion
		

		#region serialized properties
		
		// serializable
		
		[XmlAttribute(AttributeName = "static")]
		public override bool Static
		{
			get
			{
				return base.Static;
			}
			set
			{
				var wasStatic = base.Static;

				base.Static = value;
				// 'this' is added or removed only on a real change, so setting the same value
				// twice does not shift the Ids twice.
				if (wasStatic != value)
				{
					AdjustThisVariable(value);
				}
			}
		}

		[XmlAttribute(AttributeName = "name")]
		public override string Name
		{
			get
			{
				return base.Name;
			}
			set
			{
				base.Name = value;
				if (value != null && value.Equals("<init>"))
				{
					throw new InvalidOperationException("The method name '<init>' is reserved by this variable management for the method.");
				}
				// StaticInitializer is set here only when Static is already true, so Static must
				// be assigned before Name for "<clinit>" to be flagged.
				if (value != null && value.Equals("<clinit>") && Static)
				{
					staticInitializer = true;
				}
			}
		}

		/// <summary>
		/// Retrieves the concrete subclass for a variable that is both
		/// named by the method model as it's 'this' variable constructor,
		/// and is typed as a 'VariableType.This'.  If either of these
		/// conditions is not met, then <code>null</code> is returned
		/// instead.
		/// </summary>
		[XmlIgnore]
		public VariableModel ThisVariable
		{
			get
			{
                VariableModel result = null;

                foreach (var variable in Variables)
				{
                    if (variable.VariableType == VariableType.This)
                    {
                        result = variable;
                        break;
                    }
                }
                // This getter has a side effect. Whenever a containing class is set, it overwrites
                // the 'this' descriptor with that class type.
                if (ContainingClassModel != null && result != null)
                {
                    result.Descripter = new BaseDescriptor(string.Format("L{0};", GlassUtils.InternalClassName(ContainingClassModel.ClassName)));
                }

				return result;
			}
		}

		[XmlIgnore]
		public List<VariableModel> ParameterVariables
		{
			get
			{
                var result = new List<VariableModel>();

                foreach (var variable in Variables)
				{
                    if (variable.VariableType == VariableType.Parameter)
                    {
                        result.Add(variable);
                    }
                }

				return result;
			}
		}

		[XmlIgnore]
		public List<VariableModel> LocalVariables
		{
			get
			{
                var result = new List<VariableModel>();

                foreach (var variable in Variables)
				{
                    if (variable.VariableType == VariableType.Local)
                    {
                        result.Add(variable);
                    }
                }

				return result;
			}
		}

		/// <summary>
		/// List of variable objects inside the method model, that are in
		/// this case stored to xml.  This member should not be used directly,
		/// instead individual variable management accessor methods should
		/// be used to manipulate the variables associated with the method
		/// model.
		/// </summary>
		[XmlArray(ElementName = "Variables")]
		public VariableModel[] Variables
		{
			get
			{
				// Reading Variables first adds or removes 'this' to match Static, so the
				// serialized list always agrees with the static flag.
				if (Static == false && HasThis() == false)
				{
					AdjustThisVariable(Static);
				}

				// Removes the 'this' variable and shifts every Id down one.
				if (Static == true && HasThis() == true)
				{
					AdjustThisVariable(Static);
				}

				return variables.ToArray();
			}
			set
			{
				if (value != null)
				{
					if (variables == null)
					{
						variables = new List<VariableModel>();
					}
					// The list is replaced only for non-null input. A null array leaves the
					// current variables unchanged.
					variables.Clear();
					variables.AddRange(value);
					vmap.Clear();
					foreach (var variable in variables)
					{
						vmap[variable.Key] = variable;
					}
				}
			}
		}
		
		[XmlIgnore]
		public string ReturnsTypeDescriptor
		{
			get
			{
				return mdesc.GetReturns().ToString();
			}
			set
			{
				mdesc.SetReturns(new ReturnsDescriptor(value));
			}
		}

		[XmlIgnore]
		public ReturnsDescriptor ReturnsDescriptor
		{
			get
			{
				return mdesc.GetReturns();
			}
			set
			{
				mdesc.SetReturns(value);
			}
		}

		[XmlElement(ElementName = "Block")]
		public CodeBlock Block
		{
			get
			{
				return block;
			}
			set
			{
				block = value;
			}
		}
		
		[XmlAttribute(AttributeName = "descriptor")]
		public string Descriptor
		{
			get
			{
				return mdesc.ToString();
			}
			set
			{
				// Assigning a descriptor rebuilds the variables from its parameters. Any existing
				// locals, 'this' and custom parameter names are discarded.
				mdesc = new MethodDescriptor(value);
				// Keeps the variables in step with the new descriptor's parameters.
				CalculateVariables();
			}
		}
		
		[XmlArray(ElementName = "throws")]
		public List<string> Throwns
		{
			get
			{
				return throwns;
			}
			set
			{
				throwns = value;
			}
		}

		[XmlAttribute(AttributeName = "constructor")]
		public bool Constructor
		{
			get
			{
				return constructor;
			}
			set
			{
				constructor = value;
			}
		}

		[XmlAttribute(AttributeName = "static_initializer")]
		public bool StaticInitializer
		{
			get
			{
				return staticInitializer;
			}
			set
			{
				staticInitializer = value;
			}
		}

		[XmlAttribute(AttributeName = "deprecated")]
		public bool Deprecated
		{
			get; 
			set;
		}

		/// <summary>
		/// Whether the parameters' names and flags are written in a MethodParameters attribute. A
		/// method read from a class file keeps whether it had one.
		/// </summary>
		[XmlAttribute(AttributeName = "parameterMetadata")]
		public bool ParameterMetadata { get; set; } = true;

		/// <summary>
		/// Whether the variables are written in a LocalVariableTable. A method read from a class file
		/// keeps whether its code had one.
		/// </summary>
		[XmlAttribute(AttributeName = "variableTable")]
		public bool VariableTable { get; set; } = true;

		/// <summary>
		/// The number of leading parameters the parameter annotations leave out of their count
		/// and positions. A method read from a class file keeps the number its parameter
		/// annotations left out: javac leaves out an inner class's outer instance and an enum's
		/// name and ordinal.
		/// </summary>
		[XmlAttribute(AttributeName = "implicitLeadingParameters")]
		public int ImplicitLeadingParameters { get; set; }

		/// <summary>
		/// A fingerprint of the method, taken when it was read from a class file with a
		/// StackMapTable, or null. While the method still matches it, the frames and the max stack
		/// read are written even with automatic generation on.
		/// </summary>
		[XmlAttribute(AttributeName = "framesRead")]
		public string FramesRead { get; set; }

		private static XmlSerializer blockSerializer;

		/// <summary>
		/// A hash of the class name, the access, the descriptor and the code block as XML, or null
		/// when XML cannot hold the block (a string constant with a lone surrogate).
		/// </summary>
		internal string CodeFingerprint(string className)
		{
			blockSerializer ??= new XmlSerializer(typeof(CodeBlock));
			var text = new System.IO.StringWriter();
			text.Write(className + " " + Modifiers + " " + Descriptor);
			try
			{
				using (var writer = System.Xml.XmlWriter.Create(text, new System.Xml.XmlWriterSettings { CheckCharacters = false }))
					blockSerializer.Serialize(writer, Block);
			}
			catch (InvalidOperationException)
			{
				return null;
			}
			return Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(text.ToString())));
		}
		
		#endregion
		
		
		// **********************************************************************
		// **********************************************************************
		// non-serialized properties
		// **********************************************************************
		// **********************************************************************
		
		#region non-serialized properties
		
		[XmlIgnore]
		public string JVMName
		{
			get
			{
				var result = Name;

				if (Constructor)
				{
					result = "<init>";
				}
				// This check comes last, so a method flagged as both constructor and static
				// initializer reports "<clinit>".
				if (StaticInitializer)
				{
					result = "<clinit>";
				}

				return result;
			}
		}

		[XmlIgnore]
		public string SourceView
		{
			get
			{
				var temp = new StringBuilder();
				var idx = 0;
				var count = throwns.Count;

				
				// The modifiers are separated by single spaces.
				temp.Append(RenderModifiersString(" "));
				// Do not print out return type for constructor
				if (!Constructor)
				{
					temp.Append(" ");

					// 1. Perform a basic check to see if the method signature
					// has been activated and a good return type value is
					// available.
					// 
					if (this.MethodSignature.Active && this.MethodSignature.ReturnType != null)
					{
						temp.Append(this.MethodSignature.ReturnType.SourceView);
					}
					else
					{
						temp.Append(FullReturnsType);
					}
				}
				temp.Append(" ");
				temp.Append(Name);
				temp.Append(" ");

				// 2. Perform a schizophrenic algorithm between the use of the
				// method signature for source view, and the actual method
				// descriptor for the source view.  There are many forms
				// of reasons for this, but one of them has to do with internal
				// method calls and redundancy in xml by '-xml' and '-srcxml'.
				//
				if (this.MethodSignature.Active && this.MethodSignature.Types.Count > 0)
				{
					var typesl = this.MethodSignature.Types;
					var typessz = typesl.Count;

					temp.Append("(");
					for (idx = 0; idx < typessz; idx++)
					{
						// 2a. For each additional parameter needed, add the 
						// comma delimiter to the source view and the variable
						// name since the special signature logic does not
						// contain the full complete values of the parameter
						// argument name.
						// 
						if (idx > 0)
						{
							// Each name is written after its type, just before the next type. For
							// the types int and String this gives "(int var1, String var2)".
							temp.Append(" var");
							temp.Append(idx);
							temp.Append(", ");
						}
						temp.Append(typesl[idx].SourceView);
					}
					// The last type's name is written after the loop, numbered with the type
					// count.
					if (typessz > 0)
					{
						temp.Append(" var");
						temp.Append(typessz);
					}
					temp.Append(")");
				}
				else
				{
					// 2b. In the absence of the special signature the
					// the method must if not be an abstract or
					// native method, grab the space delimited signature
					// like one would expect to see in the value of
					// "(II)V" in the method descriptor.
					// 
					temp.Append(GlassUtils.FindSourceView(Descriptor, Vararg));
				}

				// 3. Finsih off the method's source view with exception
				// info at the end based upon the "throws" clause 
				// indicated in the source view.
				// 
				if (count > 0)
				{
					// The throws clause starts on a new indented line, with the exception names
					// separated by commas.
					temp.Append("\n    throws ");
				}
				for (idx = 0; idx < count; idx++)
				{
					if (idx > 0)
					{
						temp.Append(", ");
					}
					temp.Append(throwns[idx]);
				}
				
				return temp.ToString();
			}
			// Parsing source text writes straight into this model.
			set
			{
				SourceViewModelSignatureParser.ParseMethodSourceView(value, this);
			}
		}
		
		
		[XmlIgnore]
		public int ReturnsDimension
		{
			get
			{
				return GlassUtils.FindDimension(ReturnsTypeDescriptor);
			}
		}

		[XmlIgnore]
		public string ReturnsType
		{
			get
			{
				return GlassUtils.FindType(ReturnsTypeDescriptor);
			}
		}


        [XmlIgnore]
		public MethodSignature MethodSignature
		{
			get; 
			set;
		}


		[XmlAttribute(AttributeName = "signature")]
		public string Signature
		{
			get
			{
				return this.MethodSignature.Representation;
			}
			set
			{
				this.MethodSignature.Representation = value;
			}
		}


		[XmlIgnore]
		public MethodDescriptor MethodDescriptor
		{
			get
			{
				return mdesc;
			}
			set
			{
				mdesc = value;
				// Replacing the descriptor also rebuilds the variables, the same way the
				// Descriptor setter does.
				CalculateVariables();
			}
		}
		
		[XmlAttribute(AttributeName = "abstract")]
		public bool Abstract
		{
			get
			{
				return RuntimeModifier.IsAbstract(modifiers);
			}
			set
			{
				SetModifier(value, RuntimeModifier.ABSTRACT);
			}
		}
		
		[XmlAttribute(AttributeName = "synchronized")]
		public bool Synchronized
		{
			get
			{
				return RuntimeModifier.IsSynchronized(modifiers);
			}
			set
			{
				SetModifier(value, RuntimeModifier.SYNCHRONIZED);
			}
		}
		
		[XmlAttribute(AttributeName = "native")]
		public bool Native
		{
			get
			{
				return RuntimeModifier.IsNative(modifiers);
			}
			set
			{
				SetModifier(value, RuntimeModifier.NATIVE);
			}
		}
		
		[XmlAttribute(AttributeName = "strict")]
		public bool Strict
		{
			get
			{
				return RuntimeModifier.IsStrict(modifiers);
			}
			set
			{
				SetModifier(value, RuntimeModifier.STRICT);
			}
		}

		[XmlAttribute(AttributeName = "vararg")]
		public bool Vararg
		{
			get
			{
				return RuntimeModifier.IsVararg(modifiers);
			}
			set
			{
				SetModifier(value, RuntimeModifier.VARARG);
			}
		}

		[XmlAttribute(AttributeName = "bridge")]
		public bool Bridge
		{
			get
			{
				return RuntimeModifier.IsBridge(modifiers);
			}
			set
			{
				SetModifier(value, RuntimeModifier.BRIDGE);
			}
		}

		[XmlAttribute(AttributeName = "mandated")]
		public bool Mandated
		{
			get
			{
				return RuntimeModifier.IsMandated(modifiers);
			}
			set
			{
				SetModifier(value, RuntimeModifier.MANDATED);
			}
		}

		public AnnotationValue									AnnotationDefault
		{
			get;
			set;
		}

		[XmlIgnore]
		public ClassModel ContainingClassModel
		{
			get; 
			internal set;
		}

		#endregion
		
		
		// **********************************************************************
		// **********************************************************************
		// helper methods
		// **********************************************************************
		// **********************************************************************

		#region helper methods

		void CalculateVariables()
		{
			// The parameters are rebuilt from the descriptor alone. 'this' is not added here; the
			// Variables getter adds it for non-static methods.
			var descparms = mdesc.GetParameters();
			VariableModel aux = null;
			int nextId = 0;

			// 1. Clear all local arrays and maps regardless of parameters
			// present.
			// 
			variables.Clear();
			vmap.Clear();
			parmNames.Clear();

			// 2. For each parameter in the descriptor to iterate over
			// perform the canonical variable assignment inside voer.
			//
			foreach (var methodArg in descparms)
			{
				aux = new VariableModel();
				aux.VariableType = VariableType.Parameter;
				aux.Descripter = new BaseDescriptor(methodArg.ToString());
				aux.Id = nextId;
				// Names follow the slot, not the position. For the descriptor "(JI)V", if the long
				// allocates 2 slots, the parameters are arg0 at Id 0 and arg2 at Id 2.
				aux.Name = "arg" + nextId;
				parmNames.Add(aux.Name);

                variables.Add(aux);
                vmap[aux.Key] = aux;
                // The next Id moves past every slot this parameter allocates.
                nextId += aux.Descripter.AllocationCount;

            }
		}
		
		/// <summary>
		/// This checks the variable type only, not the name.
		/// </summary>
		bool HasThis()
		{
			var result = false;

			foreach (var variable in variables)
			{
				if (variable.VariableType == VariableType.This)
				{
					result = true;
					break;
				}
			}

			return result;
		}
		
		void AdjustThisVariable(bool destStaticValue)
		{
			if (destStaticValue)
			{
				if (HasThis())
				{
					// Assumes the 'this' variable sits at index 0, where AddVariable and this
					// method insert it. Every remaining Id drops by one because 'this' holds one
					// slot.
					variables.RemoveAt(0);
					foreach (VariableModel vm in variables)
					{
						vm.Id--;
					}
				}
			}
			else
			{
				if (HasThis() == false)
				{
					// Every existing Id moves up one so that slot 0 is free for the new 'this'
					// variable.
					foreach (VariableModel vm in variables)
					{
						vm.Id++;
					}
					var vmthis = new VariableModel();
					vmthis.VariableType = VariableType.This;
					// There is no containing class here, so 'this' is typed as Object. The
					// ThisVariable getter replaces that type once a ContainingClassModel is set.
					vmthis.Descripter = new BaseDescriptor("Ljava/lang/Object;");
                    variables.Insert(0, vmthis);
				}
			}
		}

		void SynchVariablesToParms()
		{
			// The parameters are rebuilt from scratch each time, so the descriptor and parmNames
			// can't keep stale entries. The return type is left untouched.
			mdesc.ClearParameters();
			parmNames.Clear();
			foreach (var variable in variables)
			{
				if (variable.VariableType == VariableType.Parameter)
				{
					var aux = new MethodArgument();
					// Each parameter copies its class name, dimensions and type code from the
					// variable's descriptor.
					aux.ClassName = variable.Descripter.ClassName;
					aux.Dimensions = variable.Descripter.Dimensions;
					aux.TypeCode = variable.Descripter.TypeCode;
					mdesc.AddParameter(aux);
					parmNames.Add(variable.Name);
				}
			}
		}
		

		#endregion

    }

}
