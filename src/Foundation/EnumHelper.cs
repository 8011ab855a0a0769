/*
 * Sets or clears bits in an enum value by unboxing it and the flag to the enum's underlying
 * integer type, applying | or & ~, and boxing the result back as the flag's type T; only Int32,
 * UInt16 and Byte underlying types are dispatched.
 */
using System;
 
 
 namespace RENSAREN.VALMELOR.LookingGlass.Foundation {
		public static class EnumHelper {
			public static T SetFlag<T>(this Enum meInput, T flag) {
				var rtnValue = default(T);

				if (meInput.GetTypeCode() == TypeCode.Int32) {
					return SetFlagInt(meInput, flag);
				}

				if (meInput.GetTypeCode() == TypeCode.UInt16) {
					return SetFlagUShort(meInput, flag);
				}

				if (meInput.GetTypeCode() == TypeCode.Byte) {
					return SetFlagByte(meInput, flag);
				}

				// Other underlying types, such as Int64, return default(T), which is zero, not
				// meInput.
				return rtnValue;

			}

			public static T ClearFlag<T>(this Enum meInput, T flag) {
				var rtnValue = default(T);

				if (meInput.GetTypeCode() == TypeCode.Int32) {
					return ClearFlagInt(meInput, flag);
				}

				if (meInput.GetTypeCode() == TypeCode.UInt16) {
					return ClearFlagUShort(meInput, flag);
				}

				if (meInput.GetTypeCode() == TypeCode.Byte) {
					return ClearFlagByte(meInput, flag);
				}

				return rtnValue;
			}

			private static T SetFlagByte<T>(Enum meInput, T flag) {
				var me = (byte)(object)meInput;
				var v = (byte)(object)flag;

				return (T)(object)(byte)(me | v);
			}

			private static T ClearFlagByte<T>(Enum meInput, T flag) {
				var me = (byte)(object)meInput;
				var v = (byte)(object)flag;

				// ~ and & promote bytes to int, so the cast back to byte is needed before boxing
				// as T; for example, clearing flag 2 from 6 gives 6 & ~2 = 4.
				return (T)(object)(byte)(me & ~v);
			}

			private static T SetFlagUShort<T>(Enum meInput, T flag) {
				var me = (ushort)(object)meInput;
				var v = (ushort)(object)flag;

				return (T)(object)(ushort)(me | v);
			}

			private static T ClearFlagUShort<T>(Enum meInput, T flag) {
				var me = (ushort)(object)meInput;
				var v = (ushort)(object)flag;

				return (T)(object)(ushort)(me & ~v);
			}

			private static T SetFlagInt<T>(Enum meInput, T flag) {
				var me = (int)(object)meInput;
				var v = (int)(object)flag;

				return (T)(object)(me | v);
			}

			private static T ClearFlagInt<T>(Enum meInput, T flag) {
				var me = (int)(object)meInput;
				var v = (int)(object)flag;

				return (T)(object)(me & ~v);
			}
		}

	}
