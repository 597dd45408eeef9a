/*
 * Describes one screenshot size as width, height and label, stored as XML attributes.
 * XmlSerializer needs the empty constructor.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class ShotSize
{
    [XmlAttribute("width")]
    public int width;

    [XmlAttribute("height")]
    public int height;

    [XmlAttribute("label")]
    public string label = "";
		
    public ShotSize()
    {}
		
    public ShotSize(int x, int y)
    {	
        width = x;
        height = y;
    }
    public override string ToString()
    {
        return "(" + width.ToString() + "," + height.ToString() + ")";
    }
    /// <summary>
    /// A size of 1080 by 1920 gives "1080x1920" here, and ToString gives "(1080,1920)".
    /// </summary>
    public string GetFileNameBase()
    {
        return width.ToString() + "x" + height.ToString();
    }
}
