/*
 * Four terrain build modes, numbered from 0 for Surface up to 3 for TerrainState.
 */
namespace App.Views
{
    enum TerrainBuildMode
    {
        Surface,
        FlatElevation,
        FlatMinimum,
        TerrainState
    }
}
