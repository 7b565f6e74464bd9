// Stand-in for the game's Remix menu: option interfaces, their configurables and the items of an options tab.
// Not the game's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Menu.Remix.MixedUI
{
    public static class MachineConnector
    {
        private static readonly Dictionary<string, OptionInterface> registered = new Dictionary<string, OptionInterface>();

        public static void SetRegisteredOI(string modID, OptionInterface oi) => registered[modID] = oi;

        public static OptionInterface GetRegisteredOI(string modID) => registered.TryGetValue(modID, out OptionInterface oi) ? oi : null;
    }

    public abstract class OptionInterface
    {
        public ConfigHolder config = new ConfigHolder();
        public OpTab[] Tabs;

        public virtual void Initialize()
        {
        }

        public abstract string ValidationString();
    }

    public class ConfigHolder
    {
        public Dictionary<string, ConfigurableBase> configurables = new Dictionary<string, ConfigurableBase>();

        public Configurable<T> Bind<T>(string key, T defaultValue, ConfigurableInfo info)
        {
            Configurable<T> configurable = new Configurable<T> { key = key, Value = defaultValue, info = info };
            configurables[key] = configurable;
            return configurable;
        }
    }

    public abstract class ConfigurableBase
    {
        public string key;
        public ConfigurableInfo info;

        // Loads a saved value from its text.
        public abstract void Load(string value);
    }

    public class Configurable<T> : ConfigurableBase
    {
        public T Value;

        public override void Load(string value) =>
            Value = (T)(typeof(T).IsEnum ? Enum.Parse(typeof(T), value) : Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture));
    }

    public class ConfigurableInfo
    {
        public string description;
        public object acceptable;
        public object[] Tags;

        public ConfigurableInfo(string description, object acceptable, string autoTab, params object[] tags)
        {
            this.description = description;
            this.acceptable = acceptable;
            Tags = tags;
        }
    }

    public class ConfigAcceptableRange<T>
    {
        public T min, max;

        public ConfigAcceptableRange(T min, T max)
        {
            this.min = min;
            this.max = max;
        }
    }

    public class OpTab
    {
        public List<UIelement> items = new List<UIelement>();

        /// <summary>
        /// The owner and name are dropped here, while Remix's OpTab keeps both.
        /// </summary>
        public OpTab(OptionInterface owner, string name)
        {
        }

        public void AddItems(params UIelement[] elements) => items.AddRange(elements);
    }

    public abstract class UIelement
    {
        public Vector2 pos;
        public string description;
    }

    public abstract class UIconfig : UIelement
    {
        public ConfigurableBase cfg;

        protected UIconfig(ConfigurableBase config, Vector2 pos)
        {
            cfg = config;
            this.pos = pos;
        }
    }

    public class OpLabel : UIelement
    {
        public string text;

        /// <summary>
        /// Size, alignment and bigText are ignored here, while Remix uses them to lay out and size
        /// the label.
        /// </summary>
        public OpLabel(Vector2 pos, Vector2 size, string text = "", FLabelAlignment alignment = FLabelAlignment.Center, bool bigText = false)
        {
            this.pos = pos;
            this.text = text;
        }
    }

    public class OpCheckBox : UIconfig
    {
        public OpCheckBox(Configurable<bool> config, Vector2 pos) : base(config, pos)
        {
        }
    }

    public class OpKeyBinder : UIconfig
    {
        /// <summary>
        /// Size and collisionCheck are ignored here, while Remix uses them to size the binder and
        /// to check for keys bound twice.
        /// </summary>
        public OpKeyBinder(Configurable<KeyCode> config, Vector2 pos, Vector2 size, bool collisionCheck = true) : base(config, pos)
        {
        }
    }

    public class OpFloatSlider : UIconfig
    {
        /// <summary>
        /// The length is ignored here, while Remix uses it for the slider's size.
        /// </summary>
        public OpFloatSlider(Configurable<float> config, Vector2 pos, int length) : base(config, pos)
        {
        }
    }
}
