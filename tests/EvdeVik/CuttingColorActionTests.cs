using System.Linq;
using global::EvdeVik.Cutting;
using Xunit;

namespace Tests.EvdeVik
{
    /// <summary>008 cut actions by colour: a cutter's settings as XML, deep copies, the colour comparisons the screens use.</summary>
    public class CuttingColorActionTests
    {
        static ColorAction Named(string name, string process) =>
            new ColorAction(new ColorBase(name)) { Enabled = true, Cutter = "Plotter One", Action = { Process = process, OutlineOffset = 0.25 } };

        static CutterBase Settings()
        {
            var cutter = new CutterBase { CutterName = "Plotter One" };
            cutter.ColorActions.Add(Named("CutContour", "Cut"));
            cutter.ColorActions.Add(new ColorAction(new ColorBase(10.0, 20.0, 30.0, 40.0)) { Action = { Outline = false } });
            cutter.Registration.Enabled = true;
            cutter.Registration.StartLineOffset = 1.5;
            cutter.WeedBorders.SetColor(0x0000FF);
            cutter.Resolution.ResolutionMode = ResolutionBase.ResMode.MANUAL;
            cutter.Sorting.SortType = SortingBase.VERTICAL;
            return cutter;
        }

        [Fact]
        public void Serialize_ThenLoad_GivesSameSettingsAndColorActions()
        {
            var saved = Settings();
            string xml = null;
            saved.Serialize(ref xml, false);

            var loaded = new CutterBase { CutterName = "Kept" };
            loaded.Serialize(ref xml, true);

            Assert.Equal("Kept", loaded.CutterName);
            Assert.Equal(2, loaded.ColorActions.Count);
            for (int i = 0; i < 2; i++)
            {
                Assert.True(saved.ColorActions[i].CompareColors(loaded.ColorActions[i]));
                Assert.Equal(saved.ColorActions[i].Action, loaded.ColorActions[i].Action);
                Assert.Equal(saved.ColorActions[i].Enabled, loaded.ColorActions[i].Enabled);
                Assert.Equal(saved.ColorActions[i].Cutter, loaded.ColorActions[i].Cutter);
            }
            Assert.True(saved.Registration.Enabled == loaded.Registration.Enabled && loaded.Registration.StartLineOffset == 1.5);
            Assert.Equal(saved.WeedBorders, loaded.WeedBorders);
            Assert.True(saved.WeedBorders.Color.CompareColors(loaded.WeedBorders.Color));
            Assert.Equal(saved.Resolution, loaded.Resolution);
            Assert.Equal(SortingBase.VERTICAL, loaded.Sorting.SortType);
            Assert.Equal(4, loaded.Template.Color.Color.Channels.Count);
        }

        [Fact]
        public void Clone_IsDeepCopy()
        {
            var from = Settings();
            var copy = new CutterBase();
            copy.Clone(from);

            Assert.NotSame(from.ColorActions[0], copy.ColorActions[0]);
            Assert.NotSame(from.ColorActions[0].Action, copy.ColorActions[0].Action);
            Assert.Equal(from.ColorActions[0].Action, copy.ColorActions[0].Action);
            copy.ColorActions[0].Action.Process = "Kiss";
            copy.ColorActions[0].Color.Name = "Other";
            copy.Registration.StartLineOffset = 9;
            Assert.Equal(("Cut", "CutContour", 1.5), (from.ColorActions[0].Action.Process, from.ColorActions[0].Color.Name, from.Registration.StartLineOffset));
        }

        [Fact]
        public void AddMissingColors_AddsOnlyColorsNotInList()
        {
            var queue = new ColorActionList { Named("CutContour", "Cut") };
            var job = new ColorActionList { Named("CutContour", "Kiss"), Named("Crease", "Crease"), new ColorAction(new ColorBase(0.0, 0.0, 0.0, 100.0)) };

            queue.AddMissingColors(job);

            Assert.Equal(new[] { "CutContour", "Crease", "" }, queue.Select(c => c.Color.Name));
            Assert.Equal("Cut", queue[0].Action.Process);
            Assert.NotSame(job[1], queue[1]);
        }

        [Fact]
        public void CompareColors_NamedByName_ProcessByChannelsWithinTolerance()
        {
            var cmyk = new ColorAction(new ColorBase(10.0, 20.0, 30.0, 40.0));

            Assert.True(cmyk.CompareColors(new ColorAction(new ColorBase(10.00001, 20.0, 30.0, 40.0))));
            Assert.False(cmyk.CompareColors(new ColorAction(new ColorBase(10.1, 20.0, 30.0, 40.0))));
            Assert.True(Named("Spot", "a").CompareColors(Named("Spot", "b")));
            Assert.False(Named("Spot", "a").CompareColors(new ColorAction(new ColorBase(10.0, 20.0, 30.0, 40.0))));
            Assert.False(cmyk.CompareColors(null));
        }

        [Fact]
        public void CompareColors_RgbBlackIsNotCmykWhite()
        {
            Assert.False(new ColorAction(new ColorBase(0, 0, 0)).CompareColors(new ColorAction(new ColorBase(0.0, 0.0, 0.0, 0.0))));
        }

        [Fact]
        public void RegistrationAndTemplateEquals_CompareColorValues_AndTopBottomSpace()
        {
            var registration = Settings().Registration;
            Assert.Equal(registration, new RegistrationBase(registration));
            Assert.NotEqual(registration, new RegistrationBase(registration) { ReserveTopSpace = 5 });
            Assert.NotEqual(registration, new RegistrationBase(registration) { ReserveBottomSpace = 5 });
            var template = new TemplateCutBase { Enabled = true };
            Assert.Equal(template, new TemplateCutBase(template));
        }

        [Fact]
        public void ActionEquals_ComparesOffsetsWithinTolerance_AndProcess()
        {
            var a = Named("Spot", "Cut").Action;
            Assert.True(a.Equals(new ActionBase { Process = "Cut", OutlineOffset = 0.25 + 1e-6 }));
            Assert.False(a.Equals(new ActionBase { Process = "Kiss", OutlineOffset = 0.25 }));
            Assert.False(a.Equals(new ActionBase { Process = "Cut", OutlineOffset = 0.26 }));
        }
    }
}
