/*
 * A component whose Start and Update do nothing.
 */
using UnityEngine;

public class ManualTradingCustomerBehaviour : MonoBehaviour
{
	public ManualTradingCustomerBehaviour()
	{
	}

	void Start()
	{
	
	}
	
	void Update()
	{
	
	}
}
