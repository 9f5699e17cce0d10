/*
 * Plain data holder for one machine's map, tile position, shop type, patch file and price
 * multiplier.
 */
using System;

namespace VendingMachine
{
    public class Machine
    {
        public string Map { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public string Type { get; set; }
        public string Mapfile { get; set; }
        public double Modifier { get; set; }
    }
}
