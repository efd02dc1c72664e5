/*
 * Describes a grid on the XZ plane by its cell counts, cell size and world offset, and precomputes
 * its far corner.
 */
using UnityEngine;

public struct GridInformation
{
    internal int width;
    internal int height;
    internal float cellSize;
    internal Vector3 offSet;
    internal Vector3 worldMaxPosition;
    public GridInformation(int width, int height, float cellSize, Vector3 offSet)
    {
        this.width = width;
        this.height = height;
        this.cellSize = cellSize;
        this.offSet = offSet;
        // This is the corner opposite offSet. For example, width 4, height 3, cellSize 2 and
        // offset zero give (8, 0, 6).
        worldMaxPosition = new Vector3(width, 0, height) * cellSize + offSet;
    }
}
