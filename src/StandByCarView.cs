/*
 * Keeps the Car data for a standby slot, reacts to drag and cover events, and switches the blue
 * merge effect on or off.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework;

public class StandByCarView : MonoBehaviour {
	
	public Car carData;

	public bool isPackage;

	public Image carImge;
	public GameObject blueCombineeffect;

	public void init(Car car)
	{
		carData = car;
		if (isPackage) 
		{
		}
	}

	public void OnDragBegin()
	{
        SetAlpha(0.5f);
	}

	public void OnBeCover()
	{
		SetColor (Color.blue);
        SetAlpha(0.5f);
    }

    public void SetAlpha(float alpha) {
    }

    public void SetColor (Color col)
	{
	}

	public void OpenPackage()
	{
	}

	public void ShowCombineEffect(bool onOff)
	{
		blueCombineeffect.SetActive (onOff);
	}
}
