/*
 * Debug entry points that, when a GiftManager exists, ask it for a regular gift or for a level-99
 * gift.
 */
using UnityEngine;
/// <summary>
/// 外部function入口方法
/// </summary>
public class ConsoleViewOtherMethodFunc : MonoBehaviour
{
	public void CreateRGift()
	{
        if (GiftManager.HasInstance)
        {
            GiftManager.Instance.CreateGift();
        }
	}

	public void CreateSGift()
	{
        if (GiftManager.HasInstance)
        {
            GiftManager.Instance.CreateGiftByLevel(99, true);
        }
		
	}
}
