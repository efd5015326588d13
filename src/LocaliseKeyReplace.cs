/*
 * At Start, treats the UILabel's text as a localisation key and replaces it with the localised
 * string.
 */
using UnityEngine;

public class LocaliseKeyReplace : MonoBehaviour
{
    void Start()
    {
        UILabel label = GetComponent<UILabel>();

        if (label != null)
        {
            label.text = Localization.Localize(label.text);
        }

    }

}
