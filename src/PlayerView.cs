/*
 * Component with empty Start and Update hooks, so attaching it runs no per-frame logic.
 */
using UnityEngine;

public class PlayerView : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
