// Small replacement for the SimpleHealthBar store asset, which no registry serves: the one member
// that the game calls, keeping what the bar shows.
using UnityEngine;

public class SimpleHealthBar : MonoBehaviour
{
    public float current, max;
    /// <summary>How full the bar is drawn, current / max between 0 and 1.</summary>
    public float fill;

    public void UpdateBar(float currentValue, float maxValue)
    {
        current = currentValue;
        max = maxValue;
        fill = Mathf.Clamp(currentValue / maxValue, 0, 1);
    }
}
