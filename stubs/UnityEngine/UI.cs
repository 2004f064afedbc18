// Stands in for the engine's UI package (UnityEngine.UI): Graphic, Text, Image, Toggle and CanvasScaler.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        private float _fillAmount = 1f;

        /// <summary>Clamped to 0..1.</summary>
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
    }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }

    public class CanvasScaler : Behaviour
    {
        public enum ScaleMode { ConstantPixelSize, ConstantPhysicalSize }

        public ScaleMode uiScaleMode;
    }
}
