// Stands in for Unity UI's Slider: a value kept between minValue and maxValue.
using System;

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        private float min;
        private float max = 1f;
        private float current;

        public float minValue { get => min; set { min = value; this.value = current; } }
        public float maxValue { get => max; set { max = value; this.value = current; } }
        public float value { get => current; set => current = Math.Min(Math.Max(value, min), max); }
    }
}
