// Stand-in for the small XML parsing plugin used by the game, built on System.Xml.
using System.Xml;

public class XMLParser
{
    public static XMLNode Parse(string xml)
    {
        XmlDocument document = new XmlDocument();
        document.LoadXml(xml);
        return new XMLNode(document);
    }
}

public class XMLNode
{
    private XmlNode node;

    internal XMLNode(XmlNode node)
    {
        this.node = node;
    }

    public string GetValue(string path)
    {
        XmlNode current = node;
        string[] parts = path.Split('>');
        if (parts.Length % 2 == 0)
        {
            return null;
        }
        for (int i = 0; i + 1 < parts.Length; i += 2)
        {
            int index;
            if (!int.TryParse(parts[i + 1], out index))
            {
                return null;
            }
            XmlNode found = null;
            foreach (XmlNode child in current.ChildNodes)
            {
                if (child is XmlElement && child.Name == parts[i] && index-- == 0)
                {
                    found = child;
                    break;
                }
            }
            if (found == null)
            {
                return null;
            }
            current = found;
        }
        return parts[parts.Length - 1] == "_text" ? current.InnerText : null;
    }
}
