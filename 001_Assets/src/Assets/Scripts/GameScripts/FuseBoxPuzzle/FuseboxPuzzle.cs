/*
 * Runs a three-light switch puzzle in which each button toggles one or two lights, and every press
 * ends in ValidateFinish. Once all three lights report Enabled, Completed is set and the optional
 * screen turns green. After that the buttons do nothing until Reset is called. Otherwise the
 * screen shows red.
 */
using UnityEngine;


public class FuseboxPuzzle : MonoBehaviour
{


	public FuseBoxPuzzleLight Light01;
	public FuseBoxPuzzleLight Light02;
	public FuseBoxPuzzleLight Light03;
	
	public Renderer ComputerScreen;
	
	
	public bool Completed{get;set;}
	
	
	void Start()
	{
		Reset();
	}
	
	public void Button01()
	{
		if(Completed)
			return;
		Light01.Toggle();
		ValidateFinish();
	}
	public void Button02()
	{
		if(Completed)
			return;
		Light01.Toggle();
		Light02.Toggle();
		ValidateFinish();
	}
	public void Button03()
	{
		if(Completed)
			return;
		Light02.Toggle();
		Light03.Toggle();
		ValidateFinish();
	}
	
	public void Reset()
	{
		Completed = false;
		Light01.Enabled = true;
		Light02.Enabled = false;
		Light03.Enabled = true;
		
		// Each light first gets a fixed Enabled value (true, false, true) and is then toggled, so
		// the starting pattern depends on what Toggle does to those values.
		Light01.Toggle();
		Light02.Toggle();
		Light03.Toggle();
		
		ValidateFinish();
	}
	
	public void ValidateFinish()
	{
		if(Light01.Enabled && Light02.Enabled && Light03.Enabled)
		{
			Completed = true;
			if(ComputerScreen)
			{
				ComputerScreen.material.color = Color.green;
			}
		}
		else
		{
			if(ComputerScreen)
			{
				ComputerScreen.material.color = Color.red;
			}
		}
	}
}
