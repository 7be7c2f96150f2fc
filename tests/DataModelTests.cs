using WELROREN.DataModel;
using Xunit;

public class DataModelTests
{
    // The line-layout form skips a section whose three element lists are all empty; a section
    // holding only a duct must still be drawn.
    [Fact]
    public void SectionWithOnlyADuctIsNotEmpty()
    {
        var section = new RoomInfoSeciton();
        Assert.True(section.IsEmpty());
        section.init();
        section.lstDuct.Add(new FormDuct());
        Assert.False(section.IsEmpty());
    }
}
