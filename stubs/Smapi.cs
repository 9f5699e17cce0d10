// Stand-in for SMAPI 3, the mod loader: only the members the mod calls. ModHelper plays SMAPI's helper, events, cursor and monitor.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using StardewModdingAPI.Events;
using StardewValley;
using StardewValley.Menus;
using xTile;
using xTile.Layers;
using xTile.Tiles;

namespace StardewModdingAPI
{
    public abstract class Mod
    {
        public IModHelper Helper { get; set; }
        public IMonitor Monitor { get; set; }

        public abstract void Entry(IModHelper helper);
    }

    public interface IModHelper
    {
        ModHelper Events { get; }
        ModHelper Input { get; }
        ModHelper Content { get; }
    }

    public interface IMonitor
    {
        void Log(string message, LogLevel level);
    }

    public enum LogLevel { Debug }

    public enum ContentSource { ModFolder }

    public enum GamePlatform { Linux, Android }

    public enum SButton { MouseLeft, MouseRight, ControllerA, X }

    public static class SButtonExtensions
    {
        /// <summary>Whether the button is one of the game's default action buttons.</summary>
        public static bool IsActionButton(this SButton button) => button == SButton.MouseRight || button == SButton.ControllerA || button == SButton.X;
    }

    public static class Context
    {
        public static bool IsWorldReady;
        public static bool CanPlayerMove;
    }

    public static class Constants
    {
        public static GamePlatform TargetPlatform;
    }

    public interface ICursorPosition
    {
        Vector2 Tile { get; }
        Vector2 GrabTile { get; }
    }

    public interface IAssetEditor
    {
        bool CanEdit<T>(IAssetInfo asset);
        void Edit<T>(IAssetData asset);
    }

    public interface IAssetInfo
    {
        Type DataType { get; }
        bool AssetNameEquals(string path);
    }

    public interface IAssetData : IAssetInfo
    {
        AssetData AsMap();
    }

    public class AssetData : IAssetData
    {
        public string AssetName;
        public object Data;

        public Type DataType => Data.GetType();

        public bool AssetNameEquals(string path) => AssetName == path;

        public AssetData AsMap() => this;

        /// <summary>Copies each of the source's layers' tiles into the map's layer of the same name, at the target area.</summary>
        public void PatchMap(Map source, Rectangle? sourceArea, Rectangle? targetArea)
        {
            Point from = sourceArea?.Location ?? Point.Zero;
            Rectangle to = targetArea.Value;
            foreach (Layer layer in source.Layers)
            {
                Tile[,] tiles = ((Map)Data).GetLayer(layer.Id).Tiles;
                for (int x = 0; x < to.Width; x++)
                    for (int y = 0; y < to.Height; y++)
                        tiles[to.X + x, to.Y + y] = layer.Tiles[from.X + x, from.Y + y];
            }
        }
    }

    public class ModHelper : IModHelper, IMonitor, ICursorPosition
    {
        public EventHandler<ButtonPressedEventArgs> ButtonPressed;
        public EventHandler<SaveLoadedEventArgs> SaveLoaded;
        public EventHandler<UpdateTickingEventArgs> UpdateTicking;
        public EventHandler<MenuChangedEventArgs> MenuChanged;
        public List<SButton> Suppressed = new List<SButton>();
        private IClickableMenu menu;

        public ModHelper Events => this;
        public ModHelper Input => this;
        public ModHelper Content => this;
        public ModHelper GameLoop => this;
        public ModHelper Display => this;
        public Vector2 Tile { get; private set; }
        public Vector2 GrabTile { get; private set; }

        public ICursorPosition GetCursorPosition() => this;

        /// <summary>
        /// Only records the button, unlike SMAPI, which also keeps the game from receiving that
        /// press.
        /// </summary>
        public void Suppress(SButton button) => Suppressed.Add(button);

        /// <summary>
        /// Writes the bare message and ignores the level, unlike SMAPI, which tags each line with
        /// its time, level and mod name.
        /// </summary>
        public void Log(string message, LogLevel level) => Console.WriteLine(message);

        /// <summary>Reads a TMX map from the mod's folder (the host's): its layers and tiles; gid 0 is no tile.</summary>
        public T Load<T>(string key, ContentSource source)
        {
            Map map = new Map();
            // The source argument is ignored and the key is read from the host's own folder,
            // unlike SMAPI, which reads a ModFolder key from the mod's folder.
            foreach (XElement element in XElement.Load(Path.Combine(AppContext.BaseDirectory, key)).Elements("layer"))
            {
                int width = (int)element.Attribute("width");
                Layer layer = new Layer((string)element.Attribute("name"), width, (int)element.Attribute("height"));
                int[] tiles = element.Element("data").Value.Split(',').Select(int.Parse).ToArray();
                for (int i = 0; i < tiles.Length; i++)
                {
                    if (tiles[i] > 0)
                        layer.Tiles[i % width, i / width] = new Tile(tiles[i] - 1);
                }
                map.Layers.Add(layer);
            }
            return (T)(object)map;
        }

        /// <summary>Raises ButtonPressed with the cursor on a tile (grabbed on another in a drag), then a tick.</summary>
        public void Press(SButton button, Vector2 tile, Vector2? grabTile = null)
        {
            Tile = tile;
            GrabTile = grabTile ?? tile;
            ButtonPressed?.Invoke(this, new ButtonPressedEventArgs { Button = button, Cursor = this });
            Tick();
        }

        /// <summary>Raises UpdateTicking, then MenuChanged if the game's menu changed since the last tick.</summary>
        public void Tick()
        {
            UpdateTicking?.Invoke(this, new UpdateTickingEventArgs());
            if (Game1.activeClickableMenu != menu)
            {
                menu = Game1.activeClickableMenu;
                MenuChanged?.Invoke(this, new MenuChangedEventArgs { NewMenu = menu });
            }
        }
    }
}

namespace StardewModdingAPI.Events
{
    public class ButtonPressedEventArgs
    {
        public SButton Button;
        public ICursorPosition Cursor;
    }

    public class SaveLoadedEventArgs { }

    public class UpdateTickingEventArgs { }

    public class MenuChangedEventArgs
    {
        public IClickableMenu NewMenu;
    }
}
