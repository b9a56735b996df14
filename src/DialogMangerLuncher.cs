/*
 * On Awake, creates the dialog manager once, rooted at Root or at this object when Root is unset.
 */
using UnityEngine;

public class DialogMangerLuncher : MonoBehaviour
{
    public GameObject Root;
    public DialogTypeInfo Info;

    private void Awake()
    {
        if (!DialogManger.HasInstance)
        {
            DialogManger.CreateInstance(Root ? Root : gameObject, Info);
        }
    }

}
