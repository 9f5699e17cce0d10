// Stand-in for xTile, the game's tile map library: a map's layers and each tile's index, as the mod's map patches need.
using System.Collections.Generic;
using xTile.Layers;
using xTile.Tiles;

namespace xTile
{
    public class Map
    {
        public List<Layer> Layers { get; } = new List<Layer>();

        public Layer GetLayer(string id) => Layers.Find(layer => layer.Id == id);
    }
}

namespace xTile.Layers
{
    public class Layer
    {
        /// <summary>
        /// Unlike xTile's, this layer takes no map or tile size.
        /// </summary>
        public Layer(string id, int width, int height)
        {
            Id = id;
            Tiles = new Tile[width, height];
        }

        public string Id { get; }

        /// <summary>The tiles by x and y; null where the layer has none.</summary>
        public Tile[,] Tiles { get; }
    }
}

namespace xTile.Tiles
{
    public class Tile
    {
        public Tile(int tileIndex)
        {
            TileIndex = tileIndex;
        }

        public int TileIndex { get; }
    }
}
