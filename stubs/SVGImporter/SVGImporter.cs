// Stand-in for SVG Importer (vector graphic asset and its image/renderer components): not the package itself; only the members this project calls.
using UnityEngine;
using UnityEngine.UI;

namespace SVGImporter
{
    /// <summary>An imported vector graphic; the game tells skins apart by the asset's name.</summary>
    public class SVGAsset : ScriptableObject
    {
    }

    /// <summary>UI graphic that shows an SVGAsset; colour and the rest come from Graphic.</summary>
    public class SVGImage : MaskableGraphic
    {
        public SVGAsset vectorGraphics { get; set; }
    }

    /// <summary>World-space renderer of an SVGAsset, tinted by color.</summary>
    public class SVGRenderer : MonoBehaviour
    {
        public SVGAsset vectorGraphics { get; set; }

        public Color color { get; set; } = Color.white;
    }
}
