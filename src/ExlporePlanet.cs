using DG.Tweening;
using SVGImporter;
using System.Collections.Generic;
using UnityEngine;

public class ExlporePlanet : MonoBehaviour
{
    public List<SVGAsset> planet_svgs;
    SVGRenderer svgr;

    // Start is called before the first frame update
    void Start(){
        svgr = GetComponent<SVGRenderer>();
        // The int Random.Range excludes the count, so any index is valid; the list must not be
        // empty.
        svgr.vectorGraphics = planet_svgs[Random.Range(0, planet_svgs.Count)];
    }
}
