/*
 * Holds six corner points and, when they are all distinct, six facets built from them in a fixed
 * vertex order. Distinctness is judged by a HashSet of Vector32, so it follows that type's
 * equality. With any duplicate the facet list stays null and every facet accessor returns null,
 * while the corner accessors still return the stored points.
 */
using System;
using System.Collections.Generic;

internal sealed class TetraFacets
{
private readonly IReadOnlyList<Facet>? adjacentTriangles;
private readonly Vector32 p0;
private readonly Vector32 p1;
private readonly Vector32 p2;
private readonly Vector32 p3;
private readonly Vector32 p4;
private readonly Vector32 p5;

public TetraFacets(Vector32 p0, Vector32 p1, Vector32 p2, Vector32 p3, Vector32 p4, Vector32 p5)
{
this.p0 = p0;
this.p1 = p1;
this.p2 = p2;
this.p3 = p3;
this.p4 = p4;
this.p5 = p5;

// The else-if chain stops at the first repeat, and the insertion order does not change the
// outcome, since any repeat among the six is caught.
bool duplication = false;

var s = new HashSet<Vector32>(6);
s.Add(p0);

if (!s.Add(p1))
duplication = true;

else if (!s.Add(p2))
duplication = true;

else if (!s.Add(p5))
duplication = true;

else if (!s.Add(p4))
duplication = true;

else if (!s.Add(p3))
duplication = true;

if (duplication)
{
this.adjacentTriangles = null;
return;
}

// The index order fixes the accessors: 0 and 1 are FirstFacet and SecondFacet, and 2 to 5 are
// Left, Right, Top and Bottom.
var at = new Facet[6];

try
{
at[0] = FacetFactory.Create(p0, p1, p2);
at[1] = FacetFactory.Create(p3, p4, p5);
at[2] = FacetFactory.Create(p0, p4, p3);
at[3] = FacetFactory.Create(p5, p2, p1);
at[4] = FacetFactory.Create(p4, p2, p5);
at[5] = FacetFactory.Create(p0, p3, p1);
}
catch (Exception ex)
{
// Rethrows with all six points in the text; only the inner message is carried over, not the inner
// exception object.
throw new Exception("Failed to create a triangle based on the points: " +
string.Format("P0 = {0}, P1 = {1}, P2 = {2}, P3 = {3}, P4 = {4}, P5 = {5}. {6}", 
p0, p1, p2, p3, p4, p5, ex.Message));
}
this.adjacentTriangles = at;
}

public IReadOnlyList<Facet>? GetFacets()
{
TetraFacets self = this;

return self.adjacentTriangles;
}

public Facet? FirstFacet()
{
var arr = this.GetFacets();

if (arr == null) 
return null;

return arr[0];
}

public Facet? SecondFacet()
{
var arr = this.GetFacets();

if (arr == null) 
return null;

return arr[1];
}

public Facet? Left
{
get
{
var arr = this.GetFacets();

if (arr == null) 
return null;

return arr[2];
}
}

public Facet? Right
{
get
{
var arr = this.GetFacets();

if (arr == null) 
return null;

return arr[3];
}
}

public Facet? Top
{
get
{
var arr = this.GetFacets();

if (arr == null) 
return null;

return arr[4];
}
}

public Facet? Bottom
{
get
{
var arr = this.GetFacets();

if (arr == null) 
return null;

return arr[5];
}
}

public Vector32 GetCornerA()
{
TetraFacets self = this;

return self.p0;
}

public Vector32 GetCornerB()
{
TetraFacets self = this;

return self.p1;
}

public Vector32 GetCornerC()
{
TetraFacets self = this;

return self.p2;
}

public Vector32 GetCornerD()
{
TetraFacets self = this;

return self.p3;
}

public Vector32 GetCornerE()
{
TetraFacets self = this;

return self.p4;
}

public Vector32 GetCornerF()
{
TetraFacets self = this;

return self.p5;
}
}
