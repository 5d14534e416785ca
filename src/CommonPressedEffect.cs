/*
 * Empty MonoBehaviour base that the pressed-effect components derive from.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CommonPressedEffect : MonoBehaviour
{
   
}
