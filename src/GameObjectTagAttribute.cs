/*
 * Empty Unity property attribute, a marker holding no data or logic.
 */
using UnityEngine;

namespace BeastBreaker
{
    public class GameObjectTagAttribute : PropertyAttribute
    {
    }
}
