// Replacement for NGUI's UIPanel: the component that groups the widgets under it; nothing is drawn.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
}
