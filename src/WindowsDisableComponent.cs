/*
 * Component with an empty Awake, so adding it has no runtime effect.
 */
using UnityEngine; 

public class WindowsDisableComponent : MonoBehaviour 
{
    void Awake()
    {
    }
}
