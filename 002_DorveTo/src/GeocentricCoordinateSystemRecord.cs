/*
 * Holds four settable properties describing a geocentric coordinate system, a one-slot gate that
 * either counts with an integer or waits on a semaphore, a keyed parameter set filled from a
 * settings reader, and a triangulator. Triangulator either runs the builder's convex hull on
 * points or on an item collection and wires bindings and an annotator onto the result, or lays out
 * a regular grid of vertices, boundary edges and two triangles per cell for MeshFactory.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MeasurementSystem;

[Serializable]
internal sealed class GeocentricCoordinateSystemRecord
{
	public string Wkt 
	{ 
		get;	
		set; 
	}
	
	public MeasurementSystem 
		
		 MeasurementSystem
		
		{ get; set; }
	
	public int Epsg 
	{ 
		get ;	
		set; 
	}
	
	public string Name 
	{ 
		get;	
		set; 
	}
}

/// <summary>
/// Both modes start with one slot. With concurrent set, a SemaphoreSlim with a maximum of 1 does
/// the waiting, and a Release beyond that maximum throws SemaphoreFullException. Otherwise _value
/// is only a counter moved with Interlocked, so waits return at once even when it reaches zero or
/// below.
/// </summary>
internal sealed class ConcurrencyGate
{
    private readonly bool Concurrent;
    private int _value;
    private SemaphoreSlim _semaphore;

    public ConcurrencyGate(bool concurrent)
    {
        Concurrent = concurrent;
        if (Concurrent)
            _semaphore = new SemaphoreSlim(1, 1);
        _value = 1;
    }

    /// <summary>
    /// In the non-concurrent mode this can be negative or above 1, since nothing bounds _value.
    /// </summary>
    public int AvailableCount()
    {
        if (!Concurrent)
            return _value;
        else
            return _semaphore.CurrentCount;
    }

    public string Describe()
    {
        return string.Format(StringResolver.ResolveString(-1973360601), Concurrent, AvailableCount());
    }

    public void Release()
    {
        if(!Concurrent)
            Interlocked.Increment(ref _value);
        else
            _semaphore.Release();
    }

    /// <summary>
    /// The token is used only by the semaphore. If it cancels, the slot is not taken and the task
    /// ends cancelled, so no Release should follow.
    /// </summary>
    public Task WaitAsync(CancellationToken ct)
    {
        if (!Concurrent)
        {
            Interlocked.Decrement(ref _value);
            return Task.FromResult(true);
        }
        else
            return _semaphore.WaitAsync(ct);
    }

    public void Wait()
    {
        if (!Concurrent)
            Interlocked.Decrement(ref _value);
        else
            _semaphore.Wait();
    }
}

internal sealed class ProjectionParameters : IScopeTarget
{
    /// <summary>
    /// Entries are written through the indexer. They hold the composite key, the lowercased alias,
    /// the header version, three lowercased settings values hashed by the options provider, and
    /// three engine counts looked up by name.
    /// </summary>
    public ProjectionParameters(ISettingsReader settings, string CompositeYear, string CompositeKey, IDictionary<string, int> engines) 
        : base(StringResolver.ResolveString(-1973416554), CompositeYear)
    {
        this[StringResolver.ResolveString(-1973416529)] = CompositeKey;
        this[StringResolver.ResolveString(-1973416520)] = settings.GetAlias()?.ToLowerInvariant();
        this[StringResolver.ResolveString(-1973416624)] = HeaderBuilder.GetVersion();
        // Lowercasing before hashing makes the stored hash ignore case, so "ABC" and "abc" give
        // the same value.
        this[StringResolver.ResolveString(-1973416597)] = GetKeyForSource(settings.GetOptions(), settings.GetSourceKey()?.ToLowerInvariant());
        this[StringResolver.ResolveString(-1973416689)] = GetKeyForSource(settings.GetOptions(), settings.GetDescription()?.ToLowerInvariant());
        this[StringResolver.ResolveString(-1973416658)] = GetKeyForSource(settings.GetOptions(), settings.GetSourceSecret()?.ToLowerInvariant());
        this[StringResolver.ResolveString(-1973417126)] = GetEngine(StringResolver.ResolveString(-1973416645), engines);
        this[StringResolver.ResolveString(-1973414283)] = GetEngine(StringResolver.ResolveString(-1973416233), engines);
        this[StringResolver.ResolveString(-1973414326)] = GetEngine(StringResolver.ResolveString(-1973416223), engines);
    }

    /// <summary>
    /// The source's identifiers are reported hashed, never as they are; a missing one stays empty.
    /// </summary>
    private static string GetKeyForSource(IHashProvider2 hashProvider, string source)
    {
        return string.IsNullOrEmpty(source) ? source : hashProvider.ComputeHash(source);
    }

    /// <summary>
    /// A name absent from engines yields a fixed resolved string instead of a number. Invariant
    /// culture keeps a negative count's sign independent of the current culture.
    /// </summary>
    private string GetEngine(string name, IDictionary<string, int> engines)
    {
        if (!engines.ContainsKey(name))
            return StringResolver.ResolveString(-1973328239);

        return engines[name].ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}

internal sealed class Triangulator
{
    private ProviderPair _providers;
    private DiagramBuilderBase _builder;

    public Triangulator(DiagramBuilderBase builder, ProviderPair providers)
    {
        _providers = providers;
        _builder = builder;
    }

    public IEntityCatalog Build(IList<ScaledPoint> poly)
    {
        var result = _builder.ComputeConvexHull(poly, _providers);
        return result;
    }

    public IEntityCatalog Build(IItemCollection items)
    {
        return Build(items, (FlagState)null, (Style2)null);
    }

    public IEntityCatalog Build(IItemCollection items, FlagState flags)
    {
        return Build(items, flags, (Style2)null);
    }

    public IEntityCatalog Build(IItemCollection items, Style2 style)
    {
        return Build(items, (FlagState)null, style);
    }

    /// <summary>
    /// The builder's result must be an ITriangleSource, or the cast throws InvalidCastException.
    /// The annotator is attached before bindings apply the items and flags, and the style is
    /// applied last. The shorter overloads pass null for flags or style.
    /// </summary>
    public IEntityCatalog Build(IItemCollection items, FlagState flags, Style2 style)
    {
        var source = (ITriangleSource)_builder.ComputeConvexHull(items.GetFirstItems(), _providers);
        var bindings = new Bindings(source, _providers);
        var annotator = new Annotator(source, _providers);

        source.SetAnnotator(annotator);
        bindings.Apply(items, flags);
        annotator.ApplyStyle(style, false);

        return source;
    }

    /// <summary>
    /// The grid is anchored at the origin. Only width and height are checked here.
    /// </summary>
    public static IEntityCatalog BuildGrid(double width, double height, int cols, int rows)
    {
        if (width <= 0)
            throw new ArgumentException(StringResolver.ResolveString(-1973031637));
        if (height <= 0)
            throw new ArgumentException(StringResolver.ResolveString(-1973031617));

        var left = 0;
        var bottom = 0;
        return BuildGrid(new Bounds(left, bottom, width, height), cols, rows);
    }

    public static IEntityCatalog BuildGrid(Bounds rect, int cols, int rows)
    {
        // A grid of cols=2, rows=1 has 3×2=6 vertices, with cells rect.Width/2 wide and
        // rect.Height tall.
        PolygonData s = new PolygonData((cols + 1) * (rows + 1));
        double dCol = rect.Width / cols;
        double dRow = rect.Height / rows;

        double left = rect.Left;
        double bottom = rect.Bottom;

        int i = 0;
        var vertices = new ScaledPoint[(cols + 1) * (rows + 1)];

        // Vertices are stored column by column, so vertex (cx, cy) sits at cy + (rows+1)*cx. With
        // rows=1, vertex (1,0) is index 2.
        for (int cx = 0; cx <= cols; cx++)
        {
            double x = left + cx * dCol;
            for (int cy = 0; cy <= rows; cy++)
            {
                double y = bottom + cy * dRow;
                vertices[i++] = new ScaledPoint(x, y);
            }
        }

        s.GetFirstItems().AddRange(vertices);

        i = 0;

        // Index and cachedHash are set to the array position, which is the numbering the triangles
        // below refer to.
        foreach (var vertex in vertices)
            vertex.cachedHash = vertex.Index = i++;

        List<IFeatureSource> edges = s.GetSecondItems();
        // Only the outline gets edges, 2*(cols+rows) of them. Each edge and each of its endpoints
        // is labelled 1.
        edges.Capacity = 2 * (cols + rows);

        // These are the left column, which is the first rows+1 vertices, and the right column,
        // which starts at cols*(rows+1).
        for (int cy = 0; cy < rows; cy++)
        {
            var v1 = vertices[cy];
            var v2 = vertices[cy + 1];
            edges.Add(new Edge(v1, v2, 1));
            v2.Label = 1;
            v1.Label = 1;

            v1 = vertices[cols * (rows + 1) + cy];
            v2 = vertices[cols * (rows + 1) + (cy + 1)];
            edges.Add(new Edge(v1, v2, 1));
            v2.Label = 1;
            v1.Label = 1;
        }

        // These are the bottom row at (rows+1)*cx and the top row at rows+(rows+1)*cx.
        for (int cx = 0; cx < cols; cx++)
        {
            var v1 = vertices[(rows + 1) * cx];
            var v2 = vertices[(rows + 1) * (cx + 1)];
            edges.Add(new Edge(v1, v2, 1));
            v2.Label = 1;
            v1.Label = 1;

            v1 = vertices[rows + (rows + 1) * cx];
            v2 = vertices[rows + (rows + 1) * (cx + 1)];
            edges.Add(new Edge(v1, v2, 1));
            v2.Label = 1;
            v1.Label = 1;
        }

        var items = new Triangle2[2 * cols * rows];
        i = 0;

        // Each cell's diagonal alternates by the parity of cx+cy. With rows=1, cell (0,0) gives
        // (0,2,3) and (0,3,1), with diagonal 0–3. Cell (1,0) gives (2,4,3) and (4,5,3), with
        // diagonal 4–3.
        for (int cx = 0; cx < cols; cx++)
        {
            for (int cy = 0; cy < rows; cy++)
            {
                int v00 = cy + (rows + 1) * cx;
                int v01 = cy + (rows + 1) * (cx + 1);
                if ((cx + cy) % 2 == 0)
                {
                    items[i++] = new Triangle2(v00, v01, v01 + 1);
                    items[i++] = new Triangle2(v00, v01 + 1, v00 + 1);
                }
                else
                {
                    items[i++] = new Triangle2(v00, v01, v00 + 1);
                    items[i++] = new Triangle2(v01, v01 + 1, v00 + 1);
                }
            }
        }

        // The Triangle2 array is passed as IScalarSettings[] through array covariance, without
        // copying.
        IScalarSettings[] triangles = items;
        return MeshFactory.Create(s, triangles);
    }
}
