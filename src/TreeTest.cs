/*
 * Loads a behaviour tree on Start and runs it with a callback that logs the state it reports.
 */
using UnityEngine;
using Behaviour;

public class TreeTest : MonoBehaviour
{
	public BehaviourTree _tree;
	public BehaviourTreeLoader _btLoader;

	void Start ()
	{
		_tree = _btLoader.Load ();
		_tree.Start (null, state => Debug.Log ("Finished with " + state));
	}
}
