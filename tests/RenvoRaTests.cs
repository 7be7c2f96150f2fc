/*
 * Tests drive the drawing panel and its section manager. Each test resets BaseSection's level,
 * then builds a 400x300 InputPanel bound to a fresh DrawInfoManager. It adds sections, feeds key
 * and mouse input through the panel's protected WinForms handlers, and checks the manager's live
 * and deleted lists and its current section. A tagged pipe counts as three entries: the pipe, its
 * tag and the tag's text section.
 */
using System.Drawing;
using System.Windows.Forms;
using RenvoRa;
using RenvoRa.Section;
using RenvoRa.Section.AIPathSection;
using Xunit;

public class RenvoRaTests
{
    /// <summary>Passes key and mouse input to the panel as WinForms would.</summary>
    private class InputPanel : DesignPanel
    {
        public void Key(Keys key) => OnKeyDown(new KeyEventArgs(key));
        public void LeftDown(int x, int y) => OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        public void Hover(int x, int y) => OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
    }

    /// <summary>
    /// BaseSection.RefreshLevel runs before any section of the test is created, so every test
    /// starts from the same level.
    /// </summary>
    private static (InputPanel, DrawInfoManager) NewPanel()
    {
        BaseSection.RefreshLevel();
        var panel = new InputPanel { Size = new Size(400, 300) };
        var info = new DrawInfoManager();
        panel.InitUI(info);
        return (panel, info);
    }

    /// <summary>
    /// The pipe knows its tag only through the TagGuid added to tagGuids. Adding both sections
    /// gives a Count of 3, because the tag's text section tagFontSecion is counted too.
    /// </summary>
    private static (PipeSection, TagSection) TaggedPipe(DrawInfoManager info)
    {
        var pipe = new PipeSection(new PointF(100, 100), 40, 40, 0, 1, Color.Black);
        var tag = new TagSection(new PointF(80, 150), new PointF(120, 150), 1, "DN40", 8, Color.Black);
        pipe.tagGuids.Add(tag.TagGuid);
        info.Add(pipe);
        info.Add(tag);
        return (pipe, tag);
    }

    [Fact]
    public void PanelAddsHitsMovesAndDeletesTaggedPipe()
    {
        var (panel, info) = NewPanel();
        var (pipe, _) = TaggedPipe(info);
        Assert.Equal(3, info.Count);
        Assert.Same(pipe, panel.HitClickChecked(new PointF(110, 100)));
        panel.MoveSection(pipe, 30, 0);
        pipe.EndMove();
        // The 30-unit move in X takes the location from (100, 100) to (130, 100) once EndMove has
        // run.
        Assert.Equal(new PointF(130, 100), pipe.Location);
        // AllSections lists only the pipe, even though Count includes its tag and tag text.
        Assert.Same(pipe, Assert.Single(info.AllSections));
        Assert.Same(pipe, info.CurrentSection);

        panel.Key(Keys.Delete);
        Assert.Empty(info.AllSections);
        Assert.Contains(pipe, info.AllDeletedSections);
        Assert.Null(info.CurrentSection);
    }

    [Fact]
    public void HoveringSelectsSectionThatDeleteRemoves()
    {
        var (panel, info) = NewPanel();
        var (pipe, _) = TaggedPipe(info);
        panel.Hover(110, 100);
        Assert.Same(pipe, info.CurrentSection);
        panel.Key(Keys.Delete);
        Assert.Empty(info.AllSections);
    }

    [Fact]
    public void DeletingPipeDeletesItsTagAndTagText()
    {
        var (panel, info) = NewPanel();
        var (pipe, tag) = TaggedPipe(info);
        // Deleting with true also moves the pipe's tag text into AllDeletedSections.
        panel.DeleteCurrentSection(pipe, true);
        Assert.Empty(info.AllSections);
        Assert.Contains(tag.tagFontSecion, info.AllDeletedSections);
    }

    [Fact]
    public void MovingTagOrItsTextWithBlMoveKeepsEachItemOnce()
    {
        var (_, info) = NewPanel();
        var (_, tag) = TaggedPipe(info);
        info.blMove = true;
        info.MoveSection(tag, 10, 0);
        info.MoveSection(tag.tagFontSecion, 0, 10);
        // With blMove set, moving the tag and then its text leaves Count at 3, so neither move
        // adds a second copy.
        Assert.Equal(3, info.Count);
    }

    [Fact]
    public void LineToolPlacesClickInDesignCoordinates()
    {
        var (panel, info) = NewPanel();
        panel.ZoomFactor = 2f;
        panel.CanvasDeltaX = 20f;
        panel.SwitchToDrawingMode(new LineSection(1, Color.Black, 0));
        panel.LeftDown(120, 60);
        var line = Assert.IsType<LineSection>(Assert.Single(info.AllSections));
        // The click is turned back into design units: x (120 - 20) / 2 = 50 and y 60 / 2 = 30.
        Assert.Equal(new PointF(50, 30), (PointF)line.PointArray[0]);
    }

    [Fact]
    public void RotatingImageSectionTurnsItsStoredPicture()
    {
        var info = new DrawInfoManager();
        var image = (ImgSection)info.CreateImageSection(new Bitmap(100, 50), 0, 0);
        info.RotateSection(image, 90);
        // Turning the 100x50 bitmap by 90 degrees swaps its sides to 50x100.
        Assert.Equal(new Size(50, 100), new Size(image.Width, image.Height));
    }
}
