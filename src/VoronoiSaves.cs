using System;
using System.Collections.Generic;

/// <summary>
/// Saved data of a voronoi point.
/// </summary>
[Serializable]
public struct VoronoiPointSave
{
    public Vector3Ser position;
    public int id;
}

/// <summary>
/// Saved data of a voronoi site.
/// </summary>
[Serializable]
public struct VoronoiSiteSave
{
    public int id;
    public bool isClosed;
    public Vector3Ser position;
    /// <summary>
    /// Lists the ids of the saved points for this site; these ids match VoronoiPointSave.id.
    /// </summary>
    public List<int> pointsIDs;
}
