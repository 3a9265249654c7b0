/*
 * Unity property attribute that stores one display name, set once by its constructor.
 */
using UnityEngine;

namespace Dradavio
{
    public class DisplayName : PropertyAttribute
    {
        public readonly string Name;

        public DisplayName(string name)
        {
            Name = name;
        }
    }
}
