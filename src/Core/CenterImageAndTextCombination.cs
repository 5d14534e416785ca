using UnityEngine;

/// <summary>
/// Layout that centres an image and a text side by side; LetMeOutStageSelectionItem only holds a
/// reference to it.
/// </summary>
public class CenterImageAndTextCombination : MonoBehaviour
{
}
