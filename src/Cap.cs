/*
 * A diamond cap element whose SetType picks the SVG graphic and object name from color. NONE
 * clears the graphic. Rotate turns the cap 45 degrees about z.
 */
using SVGImporter;
using UnityEngine;

public class Cap : Element
{
    public CapColor color;
    public SVGAsset blue_diamond, red_diamond, purple_diamond;
    private SVGRenderer sr;
    public enum CapColor
	{
        BLUE, RED, PURPLE,NONE
	}

    // Start is called before the first frame update
    void Start()
    {

    }

	public void SetType()
	{
        // The renderer is fetched here, not in Start, so SetType must run before sr is used.
        sr = GetComponent<SVGRenderer>();
        // The checks are independent ifs, but each colour matches only one of them.
        if(color == CapColor.NONE)
        {
            sr.vectorGraphics = null;
           name = "null_cap";

        }
        if(color == CapColor.RED)
        {
            sr.vectorGraphics = red_diamond;
            name = "Red_Diamond_Cap";
        }
        if (color == CapColor.BLUE)
        {
            sr.vectorGraphics = blue_diamond;
            name = "Blue_Diamond_Cap";

        }
        if (color == CapColor.PURPLE)
        {
            sr.vectorGraphics = purple_diamond;
            name = "Purple_Diamond_Cap";

        }
    }

    public void Rotate()
    {
        transform.Rotate(new Vector3(0,0,1), 45);
    }

}
