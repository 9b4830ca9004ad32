/// <summary>Checks a triangulated surface for topological consistency and for the empty-circle property.</summary>
internal static class ConsistencyChecker {
	/// <summary>
	/// Shared by both validators, which use it for the Orientation and InCircle predicates.
	/// </summary>
	private static ProviderFactory2 _predicates = ProviderFactory2.Create();

	/// <summary>Checks the orientation of every triangle and that each edge matches the edge on its other side.</summary>
	public static bool ValidateEdges(ITriangleSource source) {
		// These three cursors are reused for every edge; GetTwin fills the cursor passed by
		// reference instead of creating a new one.
		Cursor2 edge = default(Cursor2);
		Cursor2 twin = default(Cursor2);
		Cursor2 twinOfTwin = default(Cursor2);
		ILogSink<LogEntry> log = MessageLog.GetInstance();
		// Debug mode is saved and switched off while the whole surface is walked, then restored
		// just before returning.
		bool debugMode = TrackingSettings.GetDebugMode();
		TrackingSettings.SetDebugMode(false);
		// Counts every failed check; the method returns true only when this stays zero.
		int errors = 0;

		foreach (DataInfo triangle in source.Triangles) {
			edge.Triangle = triangle;
			edge.EdgeIndex = 0;
			while (edge.EdgeIndex < 3) {
				ScaledPoint start = edge.GetStart();
				ScaledPoint end = edge.GetEnd();
				// Orientation is tested once per triangle, on edge 0 against the opposite corner;
				// a result of zero (collinear corners) fails just like a negative one.
				if (edge.EdgeIndex == 0) {
					ScaledPoint opposite = edge.GetOpposite();
					if (_predicates.Orientation(start, end, opposite) <= 0d) {
						if (MessageLog.IsEnabled()) {
							log.WriteWithContext(string.Format(StringResolver.ResolveString(-1973032876), triangle.Id), StringResolver.ResolveString(-1973032839));
						}
						errors++;
					}
				}

				edge.GetTwin(ref twin);
				// A twin whose triangle Id is -1 has no neighbouring triangle, so the twin checks
				// are skipped for that edge.
				if (twin.Triangle.Id != -1) {
					twin.GetTwin(ref twinOfTwin);
					// Going to the twin and back must land on the same triangle and the same edge
					// index. Only a wrong index on the right triangle is logged; a wrong triangle
					// is counted without a message.
					if (!ReferenceEquals(edge.Triangle, twinOfTwin.Triangle) || edge.EdgeIndex != twinOfTwin.EdgeIndex) {
						if (ReferenceEquals(edge.Triangle, twinOfTwin.Triangle) && MessageLog.IsEnabled()) {
							log.WriteWithContext(StringResolver.ResolveString(-1973032924), StringResolver.ResolveString(-1973032839));
						}
						errors++;
					}

					ScaledPoint twinStart = twin.GetStart();
					ScaledPoint twinEnd = twin.GetEnd();
					// Two neighbouring edges must run in opposite directions: this edge's start
					// equals the twin's end and its end equals the twin's start.
					if ((Point2D4)start != (Point2D4)twinEnd || (Point2D4)end != (Point2D4)twinStart) {
						if (MessageLog.IsEnabled()) {
							log.WriteWithContext(StringResolver.ResolveString(-1973032471), StringResolver.ResolveString(-1973032839));
						}
						errors++;
					}
				}

				edge.EdgeIndex++;
			}
		}

		// Incident edges are refreshed first so that a vertex with no triangle shows up as a null
		// triangle. Such vertices are only logged and do not change the result.
		source.UpdateVertexEdges();
		foreach (ScaledPoint vertex in source.Vertices.Values) {
			if (vertex.IncidentEdge.Triangle == null && MessageLog.IsEnabled()) {
				log.WriteWithContext(StringResolver.ResolveString(-1973032530) + vertex.Id.ToString() + StringResolver.ResolveString(-1973032516), StringResolver.ResolveString(-1973032839));
			}
		}

		TrackingSettings.SetDebugMode(debugMode);
		return errors == 0;
	}

	/// <summary>Checks that no vertex lies inside the circumcircle of a neighbouring triangle.</summary>
	public static bool ValidateLayout(ITriangleSource source) {
		return ValidateLayout(source, false);
	}

	/// <summary>Like <see cref="ValidateLayout(ITriangleSource)"/>, but skips constrained edges of a constrained surface.</summary>
	public static bool ValidateLayoutStrict(ITriangleSource source) {
		return ValidateLayout(source, true);
	}

	/// <summary>
	/// Shared body of both public layout checks; strict adds the constrained-edge exemption.
	/// </summary>
	private static bool ValidateLayout(ITriangleSource source, bool strict) {
		Cursor2 edge = default(Cursor2);
		Cursor2 twin = default(Cursor2);
		NodeSlot segment = default(NodeSlot);
		ILogSink<LogEntry> log = MessageLog.GetInstance();
		bool debugMode = TrackingSettings.GetDebugMode();
		TrackingSettings.SetDebugMode(false);
		int errors = 0;
		// Any edge whose two ends or two opposite corners touch one of these three points is left
		// out of the circle test.
		ScaledPoint corner1 = source.Corner1;
		ScaledPoint corner2 = source.Corner2;
		ScaledPoint corner3 = source.Corner3;

		foreach (DataInfo triangle in source.Triangles) {
			edge.Triangle = triangle;
			edge.EdgeIndex = 0;
			while (edge.EdgeIndex < 3) {
				ScaledPoint start = edge.GetStart();
				ScaledPoint end = edge.GetEnd();
				ScaledPoint opposite = edge.GetOpposite();
				edge.GetTwin(ref twin);
				ScaledPoint twinOpposite = twin.GetOpposite();

				// The Id comparison visits each shared edge once. For triangles 4 and 7 the edge
				// is tested from 4, because 7 < 4 is false. Outside and Id -1 twins are also
				// skipped.
				bool check = edge.Triangle.Id < twin.Triangle.Id
				             && !Cursor2.IsOutside(twin.Triangle)
				             && twin.Triangle.Id != -1
				             && (Point2D4)start != (Point2D4)corner1 && (Point2D4)start != (Point2D4)corner2 && (Point2D4)start != (Point2D4)corner3
				             && (Point2D4)end != (Point2D4)corner1 && (Point2D4)end != (Point2D4)corner2 && (Point2D4)end != (Point2D4)corner3
				             && (Point2D4)opposite != (Point2D4)corner1 && (Point2D4)opposite != (Point2D4)corner2 && (Point2D4)opposite != (Point2D4)corner3
				             && (Point2D4)twinOpposite != (Point2D4)corner1 && (Point2D4)twinOpposite != (Point2D4)corner2 && (Point2D4)twinOpposite != (Point2D4)corner3;

				// In strict mode on a constrained surface, an edge that carries a segment (node Id
				// not -1) is exempt from the circle test.
				if (strict && source.IsConstrained && check) {
					edge.GetSegment(ref segment);
					if (segment.Node.Id != -1) {
						check = false;
					}
				}

				// A positive InCircle value puts the twin's opposite corner inside the circle
				// through this triangle's corners. A value of zero (cocircular points) passes.
				if (check && _predicates.InCircle(start, end, opposite, twinOpposite) > 0d) {
					if (MessageLog.IsEnabled()) {
						log.WriteWithContext(string.Format(StringResolver.ResolveString(-1973032588), edge.Triangle.Id, twin.Triangle.Id), StringResolver.ResolveString(-1973032659));
					}
					errors++;
				}

				edge.EdgeIndex++;
			}
		}

		TrackingSettings.SetDebugMode(debugMode);
		return errors == 0;
	}
}
