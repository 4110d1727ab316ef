// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements): a UIDocument builds its tree from a
// .uxml file; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace UnityEngine.UIElements;

public enum DisplayStyle { Flex, None }

public class Style
{
    public DisplayStyle display;
}

public class VisualElement
{
    internal readonly List<VisualElement> children = new();
    public string name { get; set; }
    public Style style { get; } = new();

    public T Q<T>(string name) where T : VisualElement =>
        this is T self && this.name == name ? self : children.Select(c => c.Q<T>(name)).FirstOrDefault(c => c != null);
}

public class ChangeEvent<T>
{
    public T newValue { get; init; }
}

public class Slider : VisualElement
{
    private float current;
    private Action<ChangeEvent<float>> callbacks;

    public float value {
        get => current;
        set {
            // No range is kept here and any value is stored, unlike Unity's Slider, which clamps
            // it between lowValue and highValue.
            if (current == value) return;
            current = value;
            callbacks?.Invoke(new ChangeEvent<float> { newValue = value });
        }
    }

    public void RegisterValueChangedCallback(Action<ChangeEvent<float>> callback) => callbacks += callback;
}

public class Button : VisualElement
{
    // A plain delegate, so that the example can click by invoking it.
    public Action clicked;
}

public class UIDocument : MonoBehaviour
{
    // Path of the .uxml file.
    public string visualTreeAsset;
    private VisualElement root;

    public VisualElement rootVisualElement => root ??= Build(XElement.Load(visualTreeAsset));

    private static VisualElement Build(XElement x) {
        VisualElement e = x.Name.LocalName switch {
            "Slider" => new Slider { value = (float?)x.Attribute("value") ?? 0 },
            "Button" => new Button(),
            _ => new VisualElement()
        };
        e.name = (string)x.Attribute("name");
        // Only the literal text display: none is read from style; Unity parses the whole inline
        // style.
        if (((string)x.Attribute("style"))?.Contains("display: none") == true) e.style.display = DisplayStyle.None;
        e.children.AddRange(x.Elements().Select(Build));
        return e;
    }
}
