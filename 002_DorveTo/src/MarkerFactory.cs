    /// <summary>
    /// Each visit replaces the stored builder, so only the last visited layer is built.
    /// </summary>
    internal sealed class MarkerFactory : NodeVisitor
    {
        private readonly IPagedSource pagedSource;
        private readonly ICoordinateSystemFactory2 coordinateSystemFactory;
        private readonly IEventStreamProvider eventStreamProvider;
        private readonly IItemResolver2 itemResolver;
        private readonly DorveTo.Core.Common.Domain.CoordinateSystem.HorizontalCoordinateSystem regionCoordinateSystem;

        /// <summary>
        /// Remains null until a visit method stores a builder.
        /// </summary>
        private System.Func<IDisposableSubscription> buildIndicatorFactory;

        public MarkerFactory(
            IPagedSource pagedSource,
            ICoordinateSystemFactory2 coordinateSystemFactory,
            IEventStreamProvider eventStreamProvider,
            IItemResolver2 itemResolver,
            DorveTo.Core.Common.Domain.CoordinateSystem.HorizontalCoordinateSystem coordinateSystem)
        {
            this.pagedSource = pagedSource;
            this.coordinateSystemFactory = coordinateSystemFactory;
            this.eventStreamProvider = eventStreamProvider;
            this.itemResolver = itemResolver;
            regionCoordinateSystem = coordinateSystem;
        }

        public System.Func<IDisposableSubscription> GetBuilder()
        {
            return buildIndicatorFactory;
        }

        private void SetBuilder(
            System.Func<IDisposableSubscription> buildIndicatorFactory)
        {
            this.buildIndicatorFactory = buildIndicatorFactory;
        }

        public override void Visit(
            IColorLayer contourInterval)
        {
            // The index is built once at visit time, not each time the builder runs.
            var intervalInterval = contourInterval.GetClipPolygon() == null
                ? null
                : new SpatialBucketIndex(contourInterval.GetClipPolygon());

            SetBuilder(() =>
            {
                // The condition is checked when the builder runs, so it reflects the layer's state
                // at that moment.
                if (contourInterval.GetValidatedFileFlag())
                {
                    var bound = coordinateSystemFactory.CreateCompoundCoordinateSystem(contourInterval.GetValidatedFileText(), regionCoordinateSystem);

                    return new MarkerElement(
                        bound,
                        contourInterval.GetImageTransparency(),
                        contourInterval.NoDataColor,
                        contourInterval.GetNoDataTolerance(),
                        intervalInterval);
                }

                // Returns null when the condition is false.
                return null;
            });
        }

        public override void Visit(
            ICompositeItem elevationColorRangeTable)
        {
            // Visiting without either source leaves the previous builder in place.
            if (elevationColorRangeTable.GetSurface() != null ||
                elevationColorRangeTable.GetReferenceStateId().HasValue)
            {
                var intervalInterval = new SpatialBucketIndex(elevationColorRangeTable.GetClipPolygon());

                SetBuilder(() =>
                {
                    IMeasurementSource colorComposition = null;

                    // A resolved item takes precedence over the paged position when both are
                    // present.
                    if (elevationColorRangeTable.GetSurface() != null)
                    {
                        colorComposition = itemResolver.Resolve(
                            elevationColorRangeTable.GetSurface());
                    }
                    else if (elevationColorRangeTable.GetReferenceStateId().HasValue)
                    {
                        // Fetches from the paged source at the stored position with the same size
                        // argument used below.
                        colorComposition = pagedSource.GetItemAt(
                            elevationColorRangeTable.GetReferenceStateId().Value,
                            100);
                    }

                    // Returns null when no source could be obtained.
                    if (colorComposition != null)
                    {
                        return new ThresholdColorizer(
                            (float)elevationColorRangeTable.GetTransparency(),
                            elevationColorRangeTable.GetMaxCutColor(),
                            elevationColorRangeTable.GetMaxFillColor(),
                            elevationColorRangeTable.GetMinCutColor(),
                            elevationColorRangeTable.GetMinFillColor(),
                            elevationColorRangeTable.GetMinCutDifference(),
                            elevationColorRangeTable.GetMinFillDifference(),
                            elevationColorRangeTable.GetMaxCutDifference(),
                            elevationColorRangeTable.GetMaxFillDifference(),
                            intervalInterval,
                            pagedSource.GetItemAt(
                                eventStreamProvider.GetIndex(),
                                100),
                            colorComposition);
                    }

                    return null;
                });
            }
        }
    }
