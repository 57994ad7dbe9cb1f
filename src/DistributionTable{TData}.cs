/*
 * Attaches a data value to each weighted slot through a Values list kept parallel to the base
 * weights, so adding, removing or clearing slots updates both lists at the same index. DataHit
 * runs a base Hit and maps the index to its value, returning default(TData) when Hit returns -1.
 * An optional ConditionCheckCallback filters slots by their data.
 */
using System;
using System.Collections.Generic;
using Core.Serialization;

[SerializeObject]
public class DistributionTable<TData> : DistributionTable
{
	/// <summary>
	/// Values[i] belongs to the weight at the same index, and Validate requires the two counts to
	/// be equal.
	/// </summary>
	[SerializeProperty]
	protected List<TData> Values;

	public DistributionTable()
	{
		if (Values == null)
		{
			Values = new List<TData>();
		}
	}

	/// <summary>
	/// When set, a slot is eligible only if the callback returns true for its value. When null,
	/// every slot is accepted.
	/// </summary>
	public Func<TData, bool> ConditionCheckCallback { get; set; }

	public TData DataHit()
	{
		// Throws InvalidOperationException before drawing if the two lists differ in length.
		Validate();

		int index = Hit();
		if (index < 0 || index >= Values.Count)
		{
			return default(TData);
		}

		return Values[index];
	}

	public TData DataHit(float hitValue01)
	{
		Validate();

		int index = Hit(hitValue01);
		if (index < 0 || index >= Values.Count)
		{
			return default(TData);
		}

		return Values[index];
	}

	/// <summary>
	/// Throws NotSupportedException so that no slot can be added without a value.
	/// </summary>
	public override int AddSlot(float weight)
	{
		throw new NotSupportedException("Adding slot wothout Data is not supported");
	}

	public int AddSlot(float weight, TData data)
	{
		int index = base.AddSlot(weight);
		Values.Add(data);
		return index;
	}

	public override bool RemoveSlot(int index)
	{
		// Values is trimmed only after the weight was removed, which keeps the indices aligned.
		if (base.RemoveSlot(index))
		{
			Values.RemoveAt(index);
			return true;
		}
		return false;
	}

	public override void Clear()
	{
		base.Clear();
		Values.Clear();
	}

	protected override bool CanDoHit(int index)
	{
		if (ConditionCheckCallback == null)
		{
			return base.CanDoHit(index);
		}

		TData value = Values[index];
		return ConditionCheckCallback(value);
	}

	/// <summary>
	/// Shares the list reference, in the same way as CopyDistribution.
	/// </summary>
	protected static void CopyValues(DistributionTable<TData> original, DistributionTable<TData> target)
	{
		target.Values = original.Values;
	}

	private void Validate()
	{
		if (Distribution.Count != Values.Count)
		{
			throw new InvalidOperationException("Inconsistent state");
		}
	}
}
