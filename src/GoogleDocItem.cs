/*
 * Holds one serializable item record: a name, two item assignment enum values, a buff type, an
 * amount, a time value and a picture string. Each private field carries SerializeField so Unity
 * saves it, and a matching get/set property marked ExposeProperty reads and writes that field
 * unchanged.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GoogleDocItem {

	[SerializeField]
	private string name;

	[SerializeField]
	private GameConstants.Items.Assignment assignment;

	[SerializeField]
	private GameConstants.Items.HumanAssignment humanassignment;

	[SerializeField]
	private GameConstants.BuffTypes bufftype;

	/// <summary>
	/// Amount is stored as text rather than as a number, so any numeric use of it needs parsing.
	/// </summary>
	[SerializeField]
	private string amount;

	[SerializeField]
	private float time;

	[SerializeField]
	private string picture;

	[ExposeProperty]
	public string Name
	{
		get{ return name; }
		set{ name = value; }
	}

	[ExposeProperty]
	public GameConstants.Items.Assignment ASSIGNMENT
	{
		get{ return assignment; }
		set{ assignment = value; }
	}

	[ExposeProperty]
	public GameConstants.Items.HumanAssignment HUMANASSIGNMENT
	{
		get{ return humanassignment; }
		set{ humanassignment = value; }
	}

	[ExposeProperty]
	public GameConstants.BuffTypes Bufftype
	{
		get{ return bufftype; }
		set{ bufftype = value; }
	}

	[ExposeProperty]
	public string Amount
	{
		get{ return amount; }
		set{ amount = value; }
	}

	[ExposeProperty]
	public float Time
	{
		get{ return time; }
		set{ time = value; }
	}

	[ExposeProperty]
	public string Picture
	{
		get{ return picture; }
		set{ picture = value; }
	}

}
