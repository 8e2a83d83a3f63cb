/*
 * Enum of three choices, FIRST, LAST and RANDOM, valued zero to two.
 */
using UnityEngine;

namespace BeastBreaker.Resources {
    public enum SpendMethod {
        FIRST,
        LAST,
        RANDOM
    }
}
