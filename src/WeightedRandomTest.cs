/*
 * A MonoBehaviour with no members, so attaching it does nothing.
 */
using UnityEngine;

namespace BeastBreaker
{
    public class WeightedRandomTest : MonoBehaviour
    {

    }
}
