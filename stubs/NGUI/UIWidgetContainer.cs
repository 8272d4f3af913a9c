// Stand-in for NGUI's UIWidgetContainer: base of grids, buttons, toggles, progress bars and popup lists.
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}
