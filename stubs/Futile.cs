// Stand-in for Futile, the game's 2D sprite library: nodes in containers, not Futile's code.
using System.Collections.Generic;
using UnityEngine;

public enum FLabelAlignment
{
    Center, Left
}

public class FNode
{
    public float x, y, alpha = 1f;
    public Color color = new Color(1, 1, 1);
    public FContainer container;

    public void RemoveFromContainer()
    {
        container?.children.Remove(this);
        container = null;
    }
}

public class FContainer : FNode
{
    public List<FNode> children = new List<FNode>();

    public void AddChild(FNode node)
    {
        node.RemoveFromContainer();
        children.Add(node);
        node.container = this;
    }
}

public class FSprite : FNode
{
    public string element;
    public float scale = 1f;

    /// <summary>
    /// Only the name is kept here, while Futile looks the element up in its atlases.
    /// </summary>
    public FSprite(string elementName, bool quadType)
    {
        element = elementName;
    }
}

public class FLabel : FNode
{
    public string text;
    public FLabelAlignment alignment;

    public FLabel(string fontName, string text)
    {
        this.text = text;
    }
}
