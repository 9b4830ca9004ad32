using System;
using DorveTo.Core.GUI.Service.Contract.Selection;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// The selection rules that the line tools of job 24 (TransformViewModel) follow: a selection
    /// handed to the selection sink (SelectionEvaluator) sets what the tool permissions allow.
    /// </summary>
    public class SelectionRulesTests
    {
        [Fact]
        public void SurveyLinesAloneAllowConvertingAndTwoOfThemMerging()
        {
            var evaluator = new SelectionEvaluator();
            IToolPermissions tools = evaluator;
            bool merge = false, convert = false;
            tools.AllowsMergePolylines.Subscribe(allowed => merge = allowed);
            tools.AllowsConvertToBoundary.Subscribe(allowed => convert = allowed);
            ISelectionSink sink = evaluator;

            sink.SetSelection(new SelectionInfo { TotalNumberOfItems = 1, SurveyLineItems = 1 });
            Assert.Equal((false, true), (merge, convert));

            sink.SetSelection(new SelectionInfo { TotalNumberOfItems = 2, SurveyLineItems = 2 });
            Assert.Equal((true, true), (merge, convert));

            sink.SetSelection(new SelectionInfo { TotalNumberOfItems = 3, SurveyLineItems = 2, BoundaryItems = 1 });
            Assert.Equal((false, false), (merge, convert));
        }
    }
}
