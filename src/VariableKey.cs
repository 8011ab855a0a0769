namespace RENSAREN.VALMELOR.LookingGlass
{
	/// <summary>
	/// Identifies a method variable by name plus scope, so one name can appear in several scopes. A
	/// key with a null name never equals any key, itself included, so it can't be found in a
	/// dictionary lookup.
	/// </summary>
	public class VariableKey
	{
		#region accessor methods

		public string Name
		{
			get; 
			set;
		}

		public int Scope
		{
			get; 
			set;
		}

		#endregion

		#region public methods

		/// <summary>
		/// Constructor that takes a variable name and the variable's scope.
		/// </summary>
		public VariableKey(string name, int scope)
		{
			Name = name;
			Scope = scope;
		}

		/// <summary>
		/// Constructor that takes a variable name and defaults the scope to <c>0</c>.
		/// </summary>
		public VariableKey(string name)
		{
			Name = name;
			Scope = 0;
		}

		/// <inheritdoc cref="object.Equals(object)" />
		public override bool Equals(object obj)
		{
			// Result stays false for null, for non-VariableKey objects, and when either name is
			// null.
			var result = false;
			var vobj = obj as VariableKey;

			if (vobj != null)
			{
				// Continue to checking out, only if both names are non-null.
				if (Name != null && vobj.Name != null)
				{
					var onameeq = Name.Equals(vobj.Name);
					var oscopeeq = (Scope == vobj.Scope);

					result = onameeq && oscopeeq;
				}
				else
				{
					result = false;
				}
			}

			return result;
		}


		/// <inheritdoc />
		public override int GetHashCode()
		{
			var hash = 0;

			if (Name != null)
			{
				hash = Name.GetHashCode();
				hash = 256 * Scope;
			}
			else
			{
				hash = 8472910 + (256 * Scope);
			}

			return hash;
		}


		/// <inheritdoc />
		public override string ToString()
		{
			// Renders as name, underscore, scope, e.g. "count_2".
			return Name + "_" + Scope;
		}

		#endregion
	}
}
