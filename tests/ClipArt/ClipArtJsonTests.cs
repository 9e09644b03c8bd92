using Brarenix.ClipArtViewer.Sources.Openclipart;
using Newtonsoft.Json;
using Xunit;

namespace Tests.ClipArt
{
    // The search results of each source as the viewer reads them, page after page merged into the first.
    public class ClipArtJsonTests
    {
        [Fact]
        public void FreeSvgPagesParseAndMerge()
        {
            var first = JsonConvert.DeserializeObject<FreeSVGClipartJson>(
                "{\"count\":3,\"pages\":2,\"items\":[{\"fscid\":\"11\",\"title\":\"Cat\",\"svgurl\":\"c.svg\",\"pngurl\":[\"c1.png\",\"c2.png\"]}]}");
            var second = JsonConvert.DeserializeObject<FreeSVGClipartJson>(
                "{\"count\":3,\"pages\":2,\"items\":[{\"fscid\":\"12\",\"title\":\"Dog\"},{\"fscid\":\"13\",\"title\":\"Owl\"}]}");
            first.Merge(second);
            Assert.Equal(new[] { "Cat", "Dog", "Owl" }, first.clipart.ConvertAll(i => i.title));
            Assert.Equal(2, first.pageCount);
            Assert.Equal("c.svg", first.clipart[0].svg);
            Assert.Equal(2, first.clipart[0].pngs.Count);
            Assert.Equal("https://permaclipart.org/imagesvg/12/", first.clipart[1].thumbnail);
            Assert.Empty(JsonConvert.DeserializeObject<FreeSVGClipartJson>("{\"count\":0}").clipart);
        }

        [Fact]
        public void FreeSvg2PagesParseAndMerge()
        {
            var first = JsonConvert.DeserializeObject<FreeSVG2ClipartJson>(
                "{\"data\":[{\"id\":\"1\",\"thumb\":\"a.png\",\"svg\":\"a.svg\"}],\"meta\":{\"last_page\":7}}");
            first.Merge(JsonConvert.DeserializeObject<FreeSVG2ClipartJson>("{\"data\":[{\"id\":\"2\",\"thumb\":\"b.png\"}],\"meta\":{\"last_page\":7}}"));
            Assert.Equal(new[] { "1", "2" }, first.clipart.ConvertAll(i => i.id));
            Assert.Equal(7, first.meta.pageCount);
            Assert.Equal("https://freesvg.org/img/b.png?w=150&h=150", first.clipart[1].thumbnail);
            Assert.Equal("", first.clipart[1].svg);
        }

        [Fact]
        public void GooglePagesParseAndMerge()
        {
            var first = JsonConvert.DeserializeObject<GoogleClipartJson>(
                "{\"queries\":{\"request\":[{\"count\":10,\"totalResults\":42}]},\"items\":[{\"title\":\"Tree\",\"snippet\":\"a tree\",\"link\":\"t.svg\",\"image\":{\"contextLink\":\"https://x/t\",\"thumbnailLink\":\"t.jpg\"}}]}");
            first.Merge(JsonConvert.DeserializeObject<GoogleClipartJson>("{\"items\":[{\"title\":\"Leaf\",\"link\":\"l.svg\"}]}"));
            Assert.Equal(42, first.queries.request[0].totalResults);
            Assert.Equal(1, first.currentPage);
            Assert.Equal(new[] { "t.svg", "l.svg" }, first.clipart.ConvertAll(i => i.Svg));
            Assert.Equal("a tree", first.clipart[0].Description);
            Assert.Equal("t.jpg", first.clipart[0].clipartSVG.thumbnail);
        }
    }
}
