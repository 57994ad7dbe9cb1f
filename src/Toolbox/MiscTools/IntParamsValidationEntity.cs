/*
 * Holds an int code that Validate compares with candidate codes position by position, where
 * int.MinValue or int.MaxValue on either side acts as a wildcard. Derived types read and edit
 * positions through Get, Change and Has.
 */
using System;
using Core.Serialization;

namespace Toolbox.MiscTools
{
	[SerializeObject]
	public class IntParamsValidationEntity
	{
		/// <summary>
		/// Stores the array reference, so Change writes into the caller's array until a truncation
		/// replaces it.
		/// </summary>
		public IntParamsValidationEntity(int[] code)
		{
			Code = code;
		}

		[SerializeProperty]
		public int[] Code { get; private set; }

		/// <summary>
		/// A null or empty Code accepts anything; otherwise an empty candidate fails. Only the
		/// shorter length is compared, so Code {1, MaxValue, 3} accepts {1, 7} and {1, 9, 3} but
		/// rejects {2}.
		/// </summary>
		public bool Validate(params int[] code)
		{
			if (Code == null || Code.Length == 0)
			{
				return true;
			}

			if (code == null || code.Length == 0)
			{
				return false;
			}

			for (int i = 0; i < code.Length && i < Code.Length; i++)
			{
				if (Code[i] == int.MinValue || Code[i] == int.MaxValue ||
					code[i] == int.MinValue || code[i] == int.MaxValue)
				{
					continue;
				}

				if (Code[i] != code[i])
				{
					return false;
				}
			}

			return true;
		}

		protected int Get(int index)
		{
			// Returns -1 for a missing position, so Has(i, -1) is also true when i is out of
			// range.
			if (Code == null || index < 0 || index >= Code.Length)
			{
				return -1;
			}
			return Code[index];
		}

		protected void Change(int index, int value, bool clearNext)
		{
			if (Code == null || index < 0 || index >= Code.Length)
			{
				return;
			}
			Code[index] = value;

			// With clearNext, the positions after index are cut off; for example, Code {1, 2, 3}
			// with Change(0, 5, true) becomes {5}.
			if (clearNext && Code.Length > index + 1)
			{
				var arr = new int[index + 1];
				Array.Copy(Code, arr, index + 1);
				Code = arr;
			}
		}

		protected bool Has(int index, int value)
		{
			return Get(index) == value;
		}

		protected bool Has(int index, int value1, int orValue2)
		{
			var currentValue = Get(index);
			return currentValue == value1 || currentValue == orValue2;
		}
	}
}
