/*
 * Enum of three options, valued zero to two in declaration order.
 */
using UnityEngine;

namespace BeastBreaker.Resources {
    public enum ResourceMaxBehaviour {
        NoChange,
        FillToMax,
        GainDifference
    }
}
