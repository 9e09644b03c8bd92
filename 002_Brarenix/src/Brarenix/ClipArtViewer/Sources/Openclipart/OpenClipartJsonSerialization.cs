/*
 * Maps JSON responses from several clip art search services onto plain classes through
 * Newtonsoft.Json, whose JsonProperty attributes bind each JSON key to a differently named C#
 * property. Each response root holds a list of items, and three roots have a Merge method that
 * appends another response's items to their own list. Item classes either carry image links
 * straight from the JSON or, for FreeSVGItem and FreeSVG2Item, build thumbnail and file URLs from
 * an id or a file name. The page count sits on the root for FreeSVGClipartJson, on meta for
 * FreeSVG2ClipartJson and on Info for ClipartJson.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Brarenix.ClipArtViewer.Sources.Openclipart
{
    public class FreeSVGClipartJson
    {
        /// <summary>
        /// Starts with zero counts and an empty list, so Merge also works on an instance that was
        /// never filled by deserialization.
        /// </summary>
        public FreeSVGClipartJson()
        {
            count = 0;
            pageCount = 0;
            clipart = new List<FreeSVGItem>();
        }

        [JsonProperty ("count")]
        public int count { get; set; }

        [JsonProperty("pages")]
        public int pageCount { get; set; }

        [JsonProperty("items")]
        public List<FreeSVGItem> clipart { get; set; }

        /// <summary>
        /// Only the items list grows, and count and pageCount keep this instance's values. It
        /// throws NullReferenceException if clipartJson or its list is null.
        /// </summary>
        public void Merge(FreeSVGClipartJson clipartJson)
        {
            foreach (FreeSVGItem item in clipartJson.clipart)
                clipart.Add(item);
        }
    } //FreeSVGClipartJson

    public class FreeSVGItem
    {
        [JsonProperty("fscid")]
        public string fscid { get; set; }

        [JsonProperty("title")]
        public string title { get; set; }

        [JsonProperty("svgurl")]
        public string svg { get; set; }

        [JsonProperty("pngurl")]
        public List<string> pngs { get; set; }

        public string thumbnail
        {
            get
            {
                return "https://permaclipart.org/imagesvg/" + fscid + "/";
            }
        }
    } //FreeSVGItem

    public class FreeSVG2ClipartJson
    {
        public FreeSVG2ClipartJson()
        {
            clipart = new List<FreeSVG2Item>();
            meta = new FreeSVG2MetaData();
        }

        [JsonProperty("data")]
        public List<FreeSVG2Item> clipart { get; set; }

        [JsonProperty("meta")]
        public FreeSVG2MetaData meta { get; set; }

        /// <summary>
        /// Appends only the data items, so meta, including pageCount, keeps this instance's values.
        /// </summary>
        public void Merge(FreeSVG2ClipartJson clipartJson)
        {
            foreach (FreeSVG2Item item in clipartJson.clipart)
                clipart.Add(item);
        }
    } //FreeSVG2ClipartJson

    public class FreeSVG2Item
    {
        /// <summary>
        /// With these empty defaults, a missing key leaves an empty string rather than null.
        /// </summary>
        public FreeSVG2Item()
        {
            id = "";
            thumb = "";
            svg = "";
        }

        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("thumb")]
        public string thumb { get; set; }

        public string thumbnail
        {
            get
            {
                return "https://freesvg.org/img/" + thumb +  "?w=150&h=150"; // append ?w={width}&h={height}
            }
        }

        [JsonProperty("svg")]
        public string svg { get; set; }

        /// <summary>
        /// Prefixes the svg file name with the storage path, so an empty svg yields just the
        /// directory URL.
        /// </summary>
        public string svg_full_path
        {
            get
            {
                return "https://freesvg.org/storage/zip/blog/" +  svg;
            }
        }
    } //FreeSVG2Item

    public class FreeSVG2MetaData
    {
        public FreeSVG2MetaData()
        {
            pageCount = 0;
            svg = "";
        }
        /// <summary>
        /// This is bound to last_page, so it holds the number of the last page rather than a count
        /// of items.
        /// </summary>
        [JsonProperty("last_page")]
        public int pageCount { get; set; }

        [JsonProperty("svg")]
        public string svg { get; set; }
    } //FreeSVG2MetaData

    public class GoogleClipartJson
    {
        public GoogleClipartJson()
        {
            queries = new GoogleQuery();
            clipart = new List<GoogleClipart>();
            // currentPage has no JsonProperty, but Newtonsoft still binds a public property by its
            // own name, so it stays 1 unless the JSON has a currentPage key.
            currentPage = 1;
        }

        public int currentPage { get; set; }

        [JsonProperty("queries")]
        public GoogleQuery queries { get; set; }

        [JsonProperty("items")]
        public List<GoogleClipart> clipart { get; set; }

        /// <summary>
        /// Appends only the items and leaves queries and currentPage unchanged.
        /// </summary>
        public void Merge(GoogleClipartJson googleClipartJson)
        {
            foreach (GoogleClipart item in googleClipartJson.clipart)
                clipart.Add(item);
        }
    } //class GoogleClipartJson

    public class GoogleClipart
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("snippet")]
        public string Description { get; set; }

        [JsonProperty("link")]
        public string Svg { get; set; }

        [JsonProperty("image")]
        public GoogleClipartSVG clipartSVG { get; set; }
    } //Google Image Search

    public class GoogleQuery
    {
        public GoogleQuery()
        {
            request = new List<GoogleRequest>();
        }

        [JsonProperty("request")]
        public List<GoogleRequest> request { get; set; }
    } //class GoogleQuery

    public class GoogleRequest
    {
        public GoogleRequest()
        {
            count = 0;
            totalResults = 0;
        }

        [JsonProperty("count")]
        public int count { get; set; }

        [JsonProperty("totalResults")]
        public int totalResults { get; set; }
    } //class GoogleRequest

    public class GoogleClipartSVG
    {
        [JsonProperty("contextLink")]
        public string URL { get; set; }

        [JsonProperty("thumbnailLink")]
        public string thumbnail { get; set; }
    } //class GoogleClipartSVG

    /// <summary>
    /// Has no constructor, so info and clipart stay null when their keys are absent from the JSON.
    /// </summary>
    public class ClipartJson
    {
        [JsonProperty("msg")]
        public string message { get; set; }

        [JsonProperty("info")]
        public Info info { get; set; }

        [JsonProperty("payload")]
        public List<Clipart> clipart { get; set; }
    } //class ClipartJson

    public class Info
    {
        [JsonProperty("results")]
        public int Results { get; set; }

        [JsonProperty("pages")]
        public int Pages { get; set; }

        [JsonProperty("current_page")]
        public int CurrentPage { get; set; }

    } //class Info

    public class Clipart
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("uploader")]
        public string Uploader { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("tags")]
        public string Tags { get; set; }

        [JsonProperty("svg")]
        public ClipartSVG clipartSVG { get; set; }
    } //class Clipart

    public class ClipartSVG
    {
        [JsonProperty("url")]
        public string URL { get; set; }

        [JsonProperty("png_thumb")]
        public string thumbnail { get; set; }
    } //class ClipartSVG
} //namespace
