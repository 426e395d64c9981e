/*
 * Stores a gem number set by GemNumber, returned by GemReturn.
 */
using UnityEngine;
public class Gem : MonoBehaviour
{
    int gemNumber;
    public void GemNumber(int gem)
    {
        gemNumber = gem;
    }
    public int GemReturn()
    {
        return gemNumber;
    }
}
