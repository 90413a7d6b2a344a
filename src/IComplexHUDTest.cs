/*
 * Contract for objects that can run a complex HUD test on request.
 */
using UnityEngine;

public interface IComplexHUDTest
	{
	void PerformComplexHUDTest () ;
	}
