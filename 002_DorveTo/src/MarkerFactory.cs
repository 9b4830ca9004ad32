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
            var intervalInterval = contourInterval.__n985fa0db26e2128d25ddd7be() == null
                ? null
                : new SpatialBucketIndex(contourInterval.__n985fa0db26e2128d25ddd7be());

            SetBuilder(() =>
            {
                // The condition is checked when the builder runs, so it reflects the layer's state
                // at that moment.
                if (contourInterval.__n5a163b54c1195ccaf0666957())
                {
                    var bound = coordinateSystemFactory.CreateCompoundCoordinateSystem(contourInterval.__nc9ae09c380fc57dc6312dec0(), regionCoordinateSystem);

                    return new MarkerElement(
                        bound,
                        contourInterval.__n0543191a732978e92069fa6e(),
                        contourInterval.NoDataColor,
                        contourInterval.GetAlpha(),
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
            if (elevationColorRangeTable.__n611a127d3547db0d0a268e0c() != null ||
                elevationColorRangeTable.__n2d75f4abe6521b2a2bea3ae7().HasValue)
            {
                var intervalInterval = new SpatialBucketIndex(elevationColorRangeTable.__n985fa0db26e2128d25ddd7be());

                SetBuilder(() =>
                {
                    IMeasurementSource colorComposition = null;

                    // A resolved item takes precedence over the paged position when both are
                    // present.
                    if (elevationColorRangeTable.__n611a127d3547db0d0a268e0c() != null)
                    {
                        colorComposition = itemResolver.Resolve(
                            elevationColorRangeTable.__n611a127d3547db0d0a268e0c());
                    }
                    else if (elevationColorRangeTable.__n2d75f4abe6521b2a2bea3ae7().HasValue)
                    {
                        // Fetches from the paged source at the stored position with the same size
                        // argument used below.
                        colorComposition = pagedSource.GetItemAt(
                            elevationColorRangeTable.__n2d75f4abe6521b2a2bea3ae7().Value,
                            100);
                    }

                    // Returns null when no source could be obtained.
                    if (colorComposition != null)
                    {
                        return new ThresholdColorizer(
                            elevationColorRangeTable.__n0543191a732978e92069fa6e(),
                            elevationColorRangeTable.GetStrokeColor(),
                            elevationColorRangeTable.GetShadowColor(),
                            elevationColorRangeTable.GetFillColor(),
                            elevationColorRangeTable.GetHighlightColor(),
                            elevationColorRangeTable.__nb2b632bce9d43933100ffdde(),
                            elevationColorRangeTable.GetShadowOffset(),
                            elevationColorRangeTable.GetStrokeWidth(),
                            elevationColorRangeTable.GetBlur(),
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
