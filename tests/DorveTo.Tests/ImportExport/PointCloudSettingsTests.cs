using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.ImportExport
{
    /// <summary>
    /// Point cloud import (job 17), its settings step: ImportPreprocessor2 hands the chosen outputs to
    /// the settings dialog and takes them back from what the dialog saved. (The dialog is a WPF
    /// window: here it saves what it was shown, as ImportSettingsService reads it back.)
    /// </summary>
    public class PointCloudSettingsTests
    {
        [Fact]
        public async Task TheChosenOutputsComeBackFromTheSettingsDialogAsChosen()
        {
            Func<Func<double, bool>, object> analyze = null;
            Func<Task> settle = null;
            IFlagProvider settings = null;
            Func<IFlagProvider, Task<IFlagProvider>> save = null;
            var steps = Stub<IStepController>.Create(
                ("Configure", a => { analyze = (Func<Func<double, bool>, object>)a[0]; settle = (Func<Task>)a[1]; return null; }),
                ("ConfigureWithContext", a => { settings = (IFlagProvider)a[6]; save = (Func<IFlagProvider, Task<IFlagProvider>>)a[7]; return null; }));
            var survey = new PointCloudSurvey("Pit", null, null, 100, new[] { 1d }, new string[0], new Dictionary<byte, long> { [2] = 100 }, null, "pit", false);
            var dialog = Stub<IRemoteGateway>.Create(("SaveAsync", a =>
            {
                var shown = (CoordinateSystemOptions)a[0];
                return Task.FromResult(new ProjectSettings(shown.GetIsLocked(), shown.GetIsGeodetic(), shown.GetIsSelectionPending(), shown.GetIsFilterActive(),
                    shown.GetDefaultSystem(), new List<byte>(), shown.GetIsAutoDetected(), shown.ManuallySelectedMeasurementSystem, false));
            }));
            IGroupProcessor import = new ImportPreprocessor2(
                Stub<ICoordinateSystemService>.Create(("GetAllHorizontalSystems", _ => new List<HorizontalCoordinateSystem>())), Stub<IFileCleaner>.Create(),
                dialog, steps, Stub<IMeasurementValidator>.Create(("ResolveInputs", _ => new[] { survey })),
                Stub<IProjectStorageState>.Create(("GetFileName", _ => "/survey")), null);

            import.ProcessGroups(new string[0], _ => Task.CompletedTask);
            analyze(_ => false);
            await settle();
            // The high points are chosen, the classes are not.
            var chosen = (SurveySettings)settings;
            chosen.SetTiltCorrected(true);
            var saved = (SurveySettings)await save(chosen);

            Assert.Equal((true, true, false, false), (saved.GetTiltCorrected(), saved.GetShowGrid(), saved.GetShowLabels(), saved.GetMagneticEnabled()));
        }
    }
}
