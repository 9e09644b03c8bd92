/*
 * Builds PDF output from an XML job description: the job is read into a typed dataset and then
 * laid out with iTextSharp. If the job has Grid rows, the whole job is handed to
 * GridLayout.GridXmlSystem and nothing else runs. Otherwise Main takes the sheet size from the
 * first Page row and the output mode from the first Layout row, then makes one pass per output
 * page. Each pass paints the optional background, then places objects (PDF pages or images),
 * labels, barcodes and marks in that order. Errors and progress are reported as "ERROR:" and
 * "PROGRESS:" lines on standard error.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace PdfCompiler
{
    class Program
    {
        /// <summary>
        /// Needs exactly one argument, the path of the job XML. Positions in the job are measured
        /// from the top-left of the sheet, and each drawing step converts them to PDF space, whose
        /// origin is bottom-left, by subtracting from pageHeight.
        /// </summary>
        static void Main(string[] args)
        {
            NewDataSet jobData = new NewDataSet();
            String errorInfo;
            // On a wrong argument count, every argument given is echoed after the message, for
            // example "ERROR:Bad Arguments. a b" for two arguments, and nothing is written.
            if (args.Count() != 1)
            {
                errorInfo = "ERROR:Bad Arguments.";
                for (int i = 0; i < args.Count(); i++)
                {
                    errorInfo += " ";
                    errorInfo += args[i];
                }
                Console.Error.WriteLine(errorInfo);
                return;
            }
            String dataFile = args[0];
            try
            {
                jobData.ReadXml(dataFile);
            }
            catch (System.IO.IOException)
            {
                Console.Error.WriteLine("ERROR:Bad input file.");
                return;
            }
            // A non-empty Grid table sends the entire job to the grid layout path, and Main
            // returns without touching the Page or Layout tables.
            NewDataSet.GridDataTable gridTable = jobData.Grid;
            if (gridTable.Count > 0)
            {
                GridLayout.GridXmlSystem gridXml = new GridLayout.GridXmlSystem(jobData);
                return;
            }
            // The rest of Main expects at least one Page row and one Layout row, and only the
            // first of each is used.
            NewDataSet.PageRow tabPageRow = jobData.Page[0];
            // Numbers in the job are parsed with en-US rules, so "612.5" reads as a decimal value
            // whatever the machine's regional settings are.
            CultureInfo provider = new CultureInfo("en-US");
            double pageHeight = Convert.ToDouble(tabPageRow.Height, provider);
            double pageWidth = Convert.ToDouble(tabPageRow.Width, provider);
            NewDataSet.LayoutDataTable layoutTable = jobData.Layout;
            // Defaults when a Layout value is absent: one output file, no multi-page mode, one
            // pass. TotalPages is read only when MultiPage is 1, so without multi-page mode the
            // page loop always runs once.
            int singleFile = 1;
            if (!layoutTable[0].IsSingleFileNull())
            {
                singleFile = Convert.ToInt32(layoutTable[0].SingleFile);
            }
            int multiPage = 0;
            if (!layoutTable[0].IsMultiPageNull())
            {
                multiPage = Convert.ToInt32(layoutTable[0].MultiPage);
            }
            int totalPages = 1;
            if (multiPage == 1)
            {
                if (!layoutTable[0].IsTotalPagesNull())
                {
                    totalPages = Convert.ToInt32(layoutTable[0].TotalPages);
                }
            }

            String outputPath = tabPageRow.OutputFile;
            String fileName = Path.GetFileNameWithoutExtension(outputPath);

            // Every output page has the sheet size from the Page row, in PDF units.
            iTextSharp.text.Rectangle pageSize = new iTextSharp.text.Rectangle((float)pageWidth, (float)pageHeight);
            Document doc = null;
            PdfWriter writer = null;
            FileStream fs = null;
            // In single-file mode, one document is opened before the loop, and each pass adds to
            // it. It is closed only after all passes.
            if (singleFile == 1)
            {
                try
                {
                    fs = new FileStream(outputPath, FileMode.Create);
                }
                catch (System.IO.IOException)
                {
                    Console.Error.WriteLine("ERROR:Bad output file.");
                    return;
                }
                doc = new Document(pageSize);
                writer = PdfWriter.GetInstance(doc, fs);
                doc.Open();
            }
            // p is the one-based pass number. In multi-page mode it is also the source page taken
            // from each object's PDF.
            for (int p = 1; p <= totalPages; p++)
            {
                // In per-page mode, each pass writes its own file next to the output path, with
                // the pass number appended to the base name. For example, "C:\out\job.pdf" with p
                // = 2 gives "C:\out\job2.pdf". The document is closed at the end of the same pass.
                if (singleFile == 0)
                {
                    String pageNumber = Convert.ToString(p);
                    String fileDir = Path.GetDirectoryName(outputPath);
                    String buildFile = fileDir + "\\" + fileName + pageNumber + ".pdf";
                    try
                    {
                        fs = new FileStream(buildFile, FileMode.Create);
                    }
                    catch (System.IO.IOException)
                    {
                        Console.Error.WriteLine("ERROR:Bad output file.");
                        return;
                    }
                    doc = new Document(pageSize);
                    writer = PdfWriter.GetInstance(doc, fs);
                    doc.Open();
                }
                // Page 1 is the page the document opened with, so a new page is started only from
                // the second pass on.
                if ((multiPage == 1) && (p != 1))
                {
                    doc.NewPage();
                }
                //SubStrate
                NewDataSet.SubStrateRow[] subStrateRows = tabPageRow.GetSubStrateRows();
                // Only the first SubStrate row is used. It is drawn on the under-content layer so
                // that everything placed later covers it, and it is inset by one unit on each
                // side, from (1, 1) to (width - 1, height - 1).
                if (subStrateRows.Length > 0)
                {
                    PdfContentByte cb = writer.DirectContentUnder;
                    NewDataSet.SubStrateRow subStrateRow = subStrateRows[0];
                    int red = Convert.ToInt32(subStrateRow.Red);
                    int blue = Convert.ToInt32(subStrateRow.Blue);
                    int green = Convert.ToInt32(subStrateRow.Green);
                    BaseColor bgColor = new BaseColor(red, green, blue);
                    cb.SaveState();
                    cb.SetColorFill(bgColor);
                    cb.Rectangle(1, 1, pageSize.Width - 2, pageSize.Height - 2);
                    cb.Fill();
                    cb.RestoreState();
                }
                // Both caches are rebuilt on every pass. pieceList reuses a loaded file for the
                // same file and page key, and cutList reuses one PdfLayer per layer name, so reuse
                // only spans the items of one pass.
                List<PieceObject> pieceList = new List<PieceObject>();
                List<CutLayer> cutList = new List<CutLayer>();
                NewDataSet.ObjectDataTable objectTable = jobData.Object;
                NewDataSet.labelDataTable labelTable = jobData.label;
                NewDataSet.BarcodeDataTable barcodeTable = jobData.Barcode;
                NewDataSet.MarkDataTable markTable = jobData.Mark;
                // Total item count for progress. j counts items across all four loops and restarts
                // at 1 on every pass. For example, with 4 items, the first reports 25 and the last
                // 100. When the count is zero, no loop body runs, so no division by zero happens.
                int objectCount = objectTable.Count + labelTable.Count + barcodeTable.Count + markTable.Count;
                int j = 1;
                for (int i = 0; i < objectTable.Count; i++)
                {
                    NewDataSet.ObjectRow objectRow = jobData.Object[i];
                    double height = Convert.ToDouble(objectRow.Height, provider);
                    double width = Convert.ToDouble(objectRow.Width, provider);
                    double offsetX = Convert.ToDouble(objectRow.OffsetX, provider);
                    double offsetY = Convert.ToDouble(objectRow.OffsetY, provider);
                    String file = objectRow.File;
                    String layer = null;
                    Boolean layerOn = false;
                    if (!objectRow.IsLayerNull())
                    {
                        layer = objectRow.Layer;
                        layerOn = true;
                    }
                    int rotate = 0;
                    if (!objectRow.IsRotateNull())
                    {
                        rotate = Convert.ToInt32(objectRow.Rotate);
                    }
                    // In multi-page mode every object takes page p of its source. Otherwise the
                    // row's Page value is zero-based, so 0 becomes page 1 and 2 becomes page 3,
                    // and negative values are clamped to page 1.
                    int pageNumber = p;
                    if(multiPage == 0)
                    {
                        if (!objectRow.IsPageNull())
                        {
                            pageNumber = Convert.ToInt32(objectRow.Page) + 1;
                            if(pageNumber < 1)
                            {
                                pageNumber = 1;
                            }
                        }
                    }
                    // Any file name containing ".pdf" (case-sensitive, anywhere in the name) is
                    // treated as a PDF page. Every other file goes through the image branch.
                    if (file.Contains(".pdf"))
                    {
                        PdfReader reader = null;
                        PdfImportedPage page = null;
                        Boolean alreadyAdded = false;
                        // The source PDF is opened and its page imported only on the first use of
                        // a file and page pair within this pass. Later uses take the stored reader
                        // or page.
                        int foundAt = pieceList.FindIndex(new FindFile(file, pageNumber).FindFilePredicate);
                        if (foundAt == -1)
                        {
                            try
                            {
                                reader = new PdfReader(file);
                                // An encrypted source ends the whole run with an error, while an
                                // unreadable file or a missing page only skips this object.
                                // Skipped objects still advance j, so later progress values stay
                                // aligned with the item count.
                                if (reader.IsEncrypted())
                                {
                                    Console.Error.WriteLine("ERROR:Password protected file that cannot be processed.");
                                    return;
                                }
                            }
                            catch (System.IO.IOException)
                            {
                                Console.Error.WriteLine("ERROR:Bad data file.");
                                j++;
                                continue;
                            }
                            if (reader.NumberOfPages >= pageNumber)
                            {
                                try
                                {
                                    page = writer.GetImportedPage(reader, pageNumber);
                                }
                                catch (System.ArgumentException)
                                {
                                    Console.Error.WriteLine("ERROR:Password protected file that cannot be processed.");
                                    return;
                                }
                                pieceList.Add(new PieceObject(file, 0, page, reader, pageNumber));
                            }
                            else
                            {
                                Console.Error.WriteLine("ERROR:Page asked for out of scope.");
                                j++;
                                continue;
                            }
                        }
                        else
                        {
                            PieceObject temp = pieceList[foundAt];
                            if (temp.m_Reader != null)
                            {
                                reader = temp.m_Reader;
                                page = writer.GetImportedPage(temp.m_Reader, temp.m_nPageNum);
                            }
                            else
                            {
                                page = temp.m_page;
                            }
                        }
                        PdfTemplate newTemp = null;
                        // The page's own rotation and crop box decide the shape of the upright
                        // template. When the page has no crop box, its full page size is used
                        // instead.
                        int pageRotation = reader.GetPageRotation(pageNumber);
                        iTextSharp.text.Rectangle pageSizeImage = reader.GetPageSize(pageNumber);
                        float pageHeight2 = pageSizeImage.Height;
                        float pageWidth2 = pageSizeImage.Width;
                        iTextSharp.text.Rectangle cropSize = reader.GetBoxSize(pageNumber, "crop");
                        if (cropSize == null) 
                        {
                            cropSize = new iTextSharp.text.Rectangle(pageWidth2, pageHeight2);
                        }
                        PdfImportedPage pageSource = writer.GetImportedPage(reader, pageNumber);
                        PdfContentByte cbPage = writer.DirectContent;

                        // For a page rotated by 90 or 270 degrees, the template takes the crop box
                        // with width and height swapped. For example, a 612 x 792 crop box gives a
                        // 792 x 612 template.
                        switch(pageRotation)
                        {
                            case 0:
                            case 180:
                                newTemp = writer.DirectContent.CreateTemplate(cropSize.Width, cropSize.Height);
                                break;
                            case 90:
                            case 270:
                                newTemp = writer.DirectContent.CreateTemplate(cropSize.Height, cropSize.Width);
                                break;
                        }
                        // Turning by the negative of the page rotation undoes it. At 90 degrees
                        // the matrix is a = 0, b = -1, c = 1, d = 0, which maps (x, y) to (y +
                        // xmove, -x + ymove).
                        double radians = -pageRotation * Math.PI / 180;

                        float ab1 = 1 * (float)Math.Cos(radians);
                        float cd1 = 1 * (float)Math.Sin(radians);
                        float ab2 = 1 * (float)(-Math.Sin(radians));
                        float cd2 = 1 * (float)Math.Cos(radians);

                        float xmove = 0 - cropSize.Left;
                        float ymove = 0 - cropSize.Bottom;

                        // A turn brings other crop box edges onto the template's left and bottom
                        // edges: its bottom and right at 90 degrees, its right and top at 180, its
                        // top and left at 270; the content is moved by those edges so the crop
                        // box again starts at the template's origin.
                        switch (pageRotation)
                        {
                            case 90:
                                xmove = 0 - cropSize.Bottom;
                                ymove = cropSize.Right;
                                break;
                            case 180:
                                xmove = cropSize.Right;
                                ymove = cropSize.Top;
                                break;
                            case 270:
                                xmove = cropSize.Top;
                                ymove = 0 - cropSize.Left;
                                break;
                        }
                        // Worked through for a 0,0 to 612,792 crop box at 90 degrees: xmove = 0
                        // and ymove = 612, so corner (612, 792) maps to (792, 0) and corner (0, 0)
                        // maps to (0, 612). The box then exactly fills the 792 x 612 template.
                        newTemp.AddTemplate(pageSource, ab1, cd1, ab2, cd2, xmove, ymove);
                        float newHeight = newTemp.Height;
                        float newWidth = newTemp.Width;
                        // The scale factors stretch the whole upright page to the object's width
                        // and height. For example, a 300-wide object from a 600-wide template
                        // gives scaleX = 0.5. The two axes are scaled independently, so the aspect
                        // ratio is not kept.
                        float scaleX = (float)width / newWidth;
                        float scaleY = (float)height / newHeight;
                        NewDataSet.ClippingRow[] clippingRows = objectRow.GetClippingRows();
                        if (clippingRows.Length > 0)
                        {
                            // Only the first Clipping row is used. Its origin is measured from the
                            // template's top-left corner, in unscaled template units.
                            NewDataSet.ClippingRow clippingRow = clippingRows[0];
                            double widthCut = Convert.ToDouble(clippingRow.Width, provider);
                            double heightCut = Convert.ToDouble(clippingRow.Height, provider);
                            double originX = Convert.ToDouble(clippingRow.OriginX, provider);
                            double originY = Convert.ToDouble(clippingRow.OriginY, provider);
                            PdfContentByte cbd = writer.DirectContent;
                            // A named layer wraps the drawing in an optional-content layer. The
                            // PdfLayer for a name is created once and then looked up in cutList,
                            // so objects with the same layer name in this pass share one layer.
                            if (layerOn)
                            {
                                PdfLayer cbLayer = null;
                                int foundLayerAt = cutList.FindIndex(new FindLayer(layer).FindLayerPredicate);
                                if (foundLayerAt == -1)
                                {
                                    cbLayer = new PdfLayer(layer, writer);
                                    cutList.Add(new CutLayer(layer, cbLayer));
                                }
                                else
                                {
                                    CutLayer tempLayer = cutList[foundLayerAt];
                                    cbLayer = tempLayer.m_Layer;
                                }
                                cbd.BeginLayer(cbLayer);
                            }
                            PdfTemplate temp = writer.DirectContent.CreateTemplate(newWidth, newHeight);
                            // The clip rectangle is flipped to bottom-up coordinates. For example,
                            // with newHeight 792, originY 100 and heightCut 200, it spans y 492 to
                            // 692, which is 100 to 300 from the top.
                            temp.Rectangle((float)originX, newHeight - (float)originY - (float)heightCut, (float)widthCut, (float)heightCut);
                            temp.Clip();
                            temp.NewPath();

                            temp.AddTemplate(newTemp, 1, 0, 0, 1, 0, 0);
                            // Positive rotate values turn counterclockwise. The matrix combines
                            // that turn with the per-axis scale.
                            double radiansRotate = rotate * Math.PI / 180;
                            float ab21 = scaleX * (float)Math.Cos(radiansRotate);
                            float cd21 = scaleX * (float)Math.Sin(radiansRotate);
                            float ab22 = scaleY * (float)(-Math.Sin(radiansRotate));
                            float cd22 = scaleY * (float)Math.Cos(radiansRotate);
                            float translateX = (float)offsetX;
                            float translateY = (float)offsetY;
                            // Each case picks the translation that keeps the clipped area's
                            // top-left corner at (offsetX, offsetY) measured from the top of the
                            // sheet after rotation. The clip origin counts because the whole
                            // template, not just the clipped part, is placed.
                            switch(rotate)
                            {
                                case 0:
                                    // For example, with pageHeight 792, offsetY 50, newHeight 792,
                                    // scaleY 0.5 and originY 100, translateY = 792 - 50 - 396 + 50
                                    // = 396. The clip's top edge at template y 692 then lands at
                                    // 692 * 0.5 + 396 = 742, which is 50 below the sheet top.
                                    translateX = (float)offsetX - (float)originX * scaleX;
                                    translateY = (float)pageHeight - (float)offsetY - newHeight * scaleY + (float)originY * scaleY;
                                    break;
                                case 90:
                                    translateX = (float)offsetX + newHeight * scaleY - (float)originY * scaleY;
                                    translateY = (float)pageHeight - (float)offsetY - (float)originX * scaleX - (float)widthCut * scaleX;
                                    break;
                                case 180:
                                    translateX = (float)offsetX + (float)originX * scaleX + (float)widthCut * scaleX;
                                    translateY = (float)pageHeight - (float)offsetY + newHeight * scaleY - (float)originY * scaleY - (float)heightCut * scaleY;
                                    break;
                                case 270:
                                    translateX = (float)offsetX - newHeight * scaleY + (float)originY * scaleY + (float)heightCut * scaleY;
                                    translateY = (float)pageHeight - (float)offsetY + (float)originX * scaleX;
                                    break;
                            }
                            cbd.AddTemplate(temp, ab21, cd21, ab22, cd22, translateX, translateY);
                            if (layerOn)
                            {
                                cbd.EndLayer();
                            }
                        }
                        else
                        {
                            PdfContentByte cbd = writer.DirectContent;
                            if (layerOn)
                            {
                                PdfLayer cbLayer = null;
                                int foundLayerAt = cutList.FindIndex(new FindLayer(layer).FindLayerPredicate);
                                if (foundLayerAt == -1)
                                {
                                    cbLayer = new PdfLayer(layer, writer);
                                    cutList.Add(new CutLayer(layer, cbLayer));
                                }
                                else
                                {
                                    CutLayer tempLayer = cutList[foundLayerAt];
                                    cbLayer = tempLayer.m_Layer;
                                }
                                cbd.BeginLayer(cbLayer);
                            }
                            double radiansRotate = rotate * Math.PI / 180;
                            float ab21 = scaleX * (float)Math.Cos(radiansRotate);
                            float cd21 = scaleX * (float)Math.Sin(radiansRotate);
                            float ab22 = scaleY * (float)(-Math.Sin(radiansRotate));
                            float cd22 = scaleY * (float)Math.Cos(radiansRotate);
                            float translateX = (float)offsetX;
                            float translateY = (float)offsetY;
                            // Each case places the object's top-left corner at (offsetX, offsetY
                            // from the top). At 90 degrees the matrix maps (x, y) to (-scaleY * y
                            // + e, scaleX * x + f), so shifting right by the scaled height puts
                            // the left edge at offsetX. At 90 and 270 degrees the footprint is the
                            // object's height wide and its width tall. Other rotate values keep
                            // the raw offsets.
                            switch (rotate)
                            {
                                case 0:
                                    translateX = (float)offsetX;
                                    translateY = (float)pageHeight - (float)offsetY - newHeight * scaleY;
                                    break;
                                case 90:
                                    translateX = (float)offsetX + newHeight * scaleY;
                                    translateY = (float)pageHeight - (float)offsetY - newWidth * scaleX;
                                    break;
                                case 180:
                                    translateX = (float)offsetX + newWidth * scaleX;
                                    translateY = (float)pageHeight - (float)offsetY;
                                    break;
                                case 270:
                                    translateX = (float)offsetX;
                                    translateY = (float)pageHeight - (float)offsetY;
                                    break;
                            }
                            cbd.AddTemplate(newTemp, ab21, cd21, ab22, cd22, translateX, translateY);
                            if (layerOn)
                            {
                                cbd.EndLayer();
                            }
                        }
                    }
                    else
                    {
                        PdfContentByte cb = writer.DirectContent;
                        if (layerOn)
                        {
                            PdfLayer cbLayer = null;
                            int foundLayerAt = cutList.FindIndex(new FindLayer(layer).FindLayerPredicate);
                            if (foundLayerAt == -1)
                            {
                                cbLayer = new PdfLayer(layer, writer);
                                cutList.Add(new CutLayer(layer, cbLayer));
                            }
                            else
                            {
                                CutLayer tempLayer = cutList[foundLayerAt];
                                cbLayer = tempLayer.m_Layer;
                            }
                            cb.BeginLayer(cbLayer);
                        }
                        // An image file is loaded once per file and page key in this pass. The
                        // page key takes part in the lookup even though an image has no pages.
                        iTextSharp.text.Image image = null;
                        int foundAt = pieceList.FindIndex(new FindFile(file, pageNumber).FindFilePredicate);
                        if (foundAt == -1)
                        {
                            image = iTextSharp.text.Image.GetInstance(Path.GetFullPath(file));
                            pieceList.Add(new PieceObject(file, 1, image, pageNumber));
                        }
                        else
                        {
                            PieceObject temp = pieceList[foundAt];
                            image = temp.m_Img;
                        }
                        NewDataSet.ClippingRow[] clippingRows = objectRow.GetClippingRows();
                        if (clippingRows.Length > 0)
                        {
                            NewDataSet.ClippingRow clippingRow = clippingRows[0];
                            double widthCut = Convert.ToDouble(clippingRow.Width, provider);
                            double heightCut = Convert.ToDouble(clippingRow.Height, provider);
                            double originX = Convert.ToDouble(clippingRow.OriginX, provider);
                            double originY = Convert.ToDouble(clippingRow.OriginY, provider);
                            // ScaledWidth and ScaledHeight give the image's size in PDF units
                            // before the placement scale below is applied.
                            float imageWidth = image.ScaledWidth;
                            float imageHeight = image.ScaledHeight;
                            // The template is only as large as the clipped region, so the image is
                            // drawn shifted to bring that region into it. The clip origin is
                            // measured from the image's top-left corner.
                            PdfTemplate temp = writer.DirectContent.CreateTemplate((float)widthCut, (float)heightCut);
                            int reverseImage = 0;
                            if (!objectRow.IsReverseImageNull())
                            {
                                reverseImage = Convert.ToInt16(objectRow.ReverseImage);
                            }
                            // A ReverseImage value of 1 mirrors the image top to bottom by giving
                            // it a negative height. newY then simplifies to heightCut + originY,
                            // and the clip picks its region from the mirrored picture.
                            if (reverseImage == 1)
                            {
                                float newX = 0 - (float)originX;
                                float newY = imageHeight - (imageHeight - (float)heightCut - (float)originY);
                                temp.AddImage(image, imageWidth, 0, 0, -imageHeight, newX, newY);
                            }
                            else
                            {
                                float newX = 0 - (float)originX;
                                // Worked through for the unmirrored case: with imageHeight 1000,
                                // heightCut 200 and originY 100, newY = -700. The image then spans
                                // y -700 to 300, and the template's 0 to 200 shows the rows 100 to
                                // 300 from the image's top.
                                float newY = 0 - (imageHeight - (float)heightCut - (float)originY);
                                temp.AddImage(image, imageWidth, 0, 0, imageHeight, newX, newY);
                            }
                            // Because the template holds only the clipped region, that region
                            // alone is stretched to the object's width and height.
                            float scaleX = (float)width / temp.Width;
                            float scaleY = (float)height / temp.Height;
                            double radians = rotate * Math.PI / 180;
                            float ab1 = scaleX * (float)Math.Cos(radians);
                            float cd1 = scaleX * (float)Math.Sin(radians);
                            float ab2 = scaleY * (float)(-Math.Sin(radians));
                            float cd2 = scaleY * (float)Math.Cos(radians);

                            float translateX = (float)offsetX;
                            float translateY = (float)offsetY;
                            // The cases follow the same top-left placement rule as the PDF branch,
                            // with the clip size as the footprint.
                            switch(rotate)
                            {
                                case 0:
                                    translateX = (float)offsetX;
                                    translateY = (float)pageHeight - (float)offsetY - (float)heightCut * scaleY;
                                    break;
                                case 90:
                                    translateX = (float)offsetX + (float)heightCut * scaleY;
                                    translateY = (float)pageHeight - (float)offsetY - (float)widthCut * scaleX;
                                    break;
                                case 180:
                                    translateX = (float)offsetX + (float)widthCut * scaleX;
                                    translateY = (float)pageHeight - (float)offsetY;
                                    break;
                                case 270:
                                    translateX = (float)offsetX;
                                    translateY = (float)pageHeight - (float)offsetY;
                                    break;
                            }
                            cb.AddTemplate(temp, ab1, cd1, ab2, cd2, translateX, translateY);
                        }
                        else
                        {
                            float imageWidth = image.ScaledWidth;
                            float imageHeight = image.ScaledHeight;
                            PdfTemplate temp = writer.DirectContent.CreateTemplate(imageWidth, imageHeight);
                            int reverseImage = 0;
                            if (!objectRow.IsReverseImageNull())
                            {
                                reverseImage = Convert.ToInt16(objectRow.ReverseImage);
                            }
                            if (reverseImage == 1)
                            {
                                // The negative height with a translation of imageHeight mirrors
                                // the image top to bottom inside a template of the same size.
                                temp.AddImage(image, imageWidth, 0, 0, -imageHeight, 0, imageHeight);
                            }
                            else
                            {
                                temp.AddImage(image, imageWidth, 0, 0, imageHeight, 0, 0);
                            }
                            float scaleX = (float)width / temp.Width;
                            float scaleY = (float)height / temp.Height;
                            double radians = rotate * Math.PI / 180;
                            float ab1 = scaleX * (float)Math.Cos(radians);
                            float cd1 = scaleX * (float)Math.Sin(radians);
                            float ab2 = scaleY * (float)(-Math.Sin(radians));
                            float cd2 = scaleY * (float)Math.Cos(radians);
                            float translateX = (float)offsetX;
                            float translateY = (float)offsetY;
                            switch (rotate)
                            {
                                case 0:
                                    translateX = (float)offsetX;
                                    translateY = (float)pageHeight - (float)offsetY - imageHeight * scaleY;
                                    break;
                                case 90:
                                    translateX = (float)offsetX + imageHeight * scaleY;
                                    translateY = (float)pageHeight - (float)offsetY - imageWidth * scaleX;
                                    break;
                                case 180:
                                    translateX = (float)offsetX + imageWidth * scaleX;
                                    translateY = (float)pageHeight - (float)offsetY;
                                    break;
                                case 270:
                                    translateX = (float)offsetX;
                                    translateY = (float)pageHeight - (float)offsetY;
                                    break;
                            }
                            cb.AddTemplate(temp, ab1, cd1, ab2, cd2, translateX, translateY);
                        }
                        if (layerOn)
                        {
                            cb.EndLayer();
                        }
                    }
                    // Progress is written as "PROGRESS:" plus a rounded percentage and "/%", for
                    // example "PROGRESS:50/%" after 2 of 4 items.
                    String tempOut = "PROGRESS:";
                    float tempPerc = ((float)j / objectCount) * 100;
                    int tempInt = Convert.ToInt32(tempPerc);
                    tempOut += Convert.ToString(tempInt);
                    tempOut += "/%";
                    Console.Error.WriteLine(tempOut);
                    j++;
                }
                // Clearing the cache here means the mark lookups below only find files loaded by
                // earlier marks, never pages imported for objects.
                pieceList.Clear();
                //Add each label
                for (int i = 0; i < labelTable.Count; i++)
                {
                    NewDataSet.labelRow labelRow = jobData.label[i];
                    // Only "Helvetica" and "Courier" are matched, exactly and case-sensitively,
                    // and both are built with the Cp1252 encoding and the embed flag set. Any
                    // other name, or no font, gets the library's default font.
                    BaseFont bf = null;
                    if (!labelRow.IsFontNull())
                    {
                        if(labelRow.Font == "Helvetica")
                        { 
                            bf = BaseFont.CreateFont("Helvetica", "Cp1252", true);
                        }
                        else if (labelRow.Font == "Courier")
                        {
                            bf = BaseFont.CreateFont("Courier", "Cp1252", true);
                        }
                        else
                        {
                            bf = BaseFont.CreateFont();
                        }
                    }
                    else
                    {
                        bf = BaseFont.CreateFont();
                    }
                    PdfContentByte cb = writer.DirectContent;

                    cb.SetTextRenderingMode(PdfContentByte.TEXT_RENDER_MODE_FILL);
                    cb.SaveState();
                    cb.BeginText();

                    int red = 0;
                    int blue = 0;
                    int green = 0;
                    // The text is black unless a Color row exists, and only the first one is used.
                    // The Blue and Green fields are read into the opposite variables and then
                    // passed swapped again, so the fill ends up as the row's Red, Green and Blue
                    // in that order.
                    NewDataSet.ColorRow[] colorRows = labelRow.GetColorRows();
                    if (colorRows.Length > 0)
                    {
                        NewDataSet.ColorRow colorRow = colorRows[0];
                        red = Convert.ToInt32(colorRow.Red);
                        green = Convert.ToInt32(colorRow.Blue);
                        blue = Convert.ToInt32(colorRow.Green);
                    }
                    cb.SetRgbColorFill(red, blue, green);
                    double size = Convert.ToDouble(labelRow.TextHeight, provider);
                    cb.SetFontAndSize(bf,(float)size);

                    double offsetXNum = Convert.ToDouble(labelRow.OffsetX, provider);
                    // The baseline goes one text height below offsetY measured from the top. For
                    // example, with pageHeight 792, size 12 and offsetY 100, the baseline sits at
                    // 680, which is 112 from the top.
                    double offsetYNum = pageHeight - size - Convert.ToDouble(labelRow.OffsetY, provider);
                    cb.SetTextMatrix((float)offsetXNum, (float)offsetYNum);
                    cb.ShowText(labelRow.Text);
                    cb.EndText();
                    cb.RestoreState();
                    String tempOut = "PROGRESS:";
                    float tempPerc = ((float)j / objectCount) * 100;
                    int tempInt = Convert.ToInt32(tempPerc);
                    tempOut += Convert.ToString(tempInt);
                    tempOut += "/%";
                    Console.Error.WriteLine(tempOut);
                    j++;
                }
                //Add each barcode
                for (int i = 0; i < barcodeTable.Count; i++)
                {
                    NewDataSet.BarcodeRow barcodeRow = jobData.Barcode[i];
                    PdfContentByte cb = writer.DirectContent;
                    double height = Convert.ToDouble(barcodeRow.Height, provider);
                    double width = Convert.ToDouble(barcodeRow.Width, provider);
                    double offsetX = Convert.ToDouble(barcodeRow.OffsetX, provider);
                    // offsetY is turned into the bottom edge of the barcode box. For example, with
                    // pageHeight 792, height 50 and offsetY 100, it becomes 642.
                    double offsetY = pageHeight - height - Convert.ToDouble(barcodeRow.OffsetY, provider);
                    // Only Type values "POSTNET" and "39" draw anything. Rows of any other type
                    // draw nothing but still count toward progress.
                    if (barcodeRow.Type == "POSTNET")
                    {
                        BarcodePostnet postnet = new BarcodePostnet();
                        postnet.CodeType = Barcode.POSTNET;
                        postnet.Code = barcodeRow.String;
                        iTextSharp.text.Image im = postnet.CreateImageWithBarcode(cb, null, null);
                        // A Flip value of "1" negates both axes and shifts the image by its width
                        // and height. This turns the barcode 180 degrees within the same box.
                        if (barcodeRow.Flip == "1")
                        {
                            cb.AddImage(im, 0 - (float)width, 0, 0, 0 - (float)height, (float)offsetX + (float)width, (float)offsetY + (float)height, false);
                        }
                        else
                        {
                            cb.AddImage(im, (float)width, 0, 0, (float)height, (float)offsetX, (float)offsetY, false);
                        }
                    }
                    else if (barcodeRow.Type == "39")
                    {
                        Barcode39 barcode39 = new Barcode39();
                        barcode39.Code = barcodeRow.String;
                        iTextSharp.text.Image im = barcode39.CreateImageWithBarcode(cb, null, null);
                        if (barcodeRow.Flip == "1")
                        {
                            cb.AddImage(im, 0 - (float)width, 0, 0, 0 - (float)height, (float)offsetX + (float)width, (float)offsetY + (float)height, false);
                        }
                        else
                        {
                            cb.AddImage(im, (float)width, 0, 0, (float)height, (float)offsetX, (float)offsetY, false);
                        }
                    }
                    String tempOut = "PROGRESS:";
                    float tempPerc = ((float)j / objectCount) * 100;
                    int tempInt = Convert.ToInt32(tempPerc);
                    tempOut += Convert.ToString(tempInt);
                    tempOut += "/%";
                    Console.Error.WriteLine(tempOut);
                    j++;
                }
                //Add each mark
                for (int i = 0; i < markTable.Count; i++)
                {
                    NewDataSet.MarkRow markRow = jobData.Mark[i];
                    double height = Convert.ToDouble(markRow.Height, provider);
                    double width = Convert.ToDouble(markRow.Width, provider);
                    double offsetX = Convert.ToDouble(markRow.OffsetX, provider);
                    double offsetY = Convert.ToDouble(markRow.OffsetY, provider);
                    String file = markRow.File;
                    PdfContentByte cb = writer.DirectContent;
                    PdfReader reader = null;
                    PdfImportedPage page = null;
                    // Marks always use page 1 of their file. The cache key's page number is fixed
                    // at 0, so each mark file is imported once per pass.
                    int pageNumber = 0;
                    int foundAt = pieceList.FindIndex(new FindFile(file, pageNumber).FindFilePredicate);
                    if (foundAt == -1)
                    {
                        try
                        {
                            reader = new PdfReader(file);
                        }
                        catch (System.IO.IOException)
                        {
                            Console.Error.WriteLine("ERROR:Bad data file.");
                            j++;
                            continue;
                        }
                        page = writer.GetImportedPage(reader, 1);
                        pieceList.Add(new PieceObject(file, 0, page, pageNumber));
                    }
                    else
                    {
                        PieceObject temp = pieceList[foundAt];
                        page = temp.m_page;
                    }
                    float pageHeight2 = page.Height;
                    float pageWidth2 = page.Width;
                    // The mark's first page is stretched to the given width and height, and the
                    // shape is not kept. Because pageHeight2 * yValue equals height, yPlace puts
                    // the mark's top edge at offsetY from the sheet top.
                    float xValue = (float)width/pageWidth2;
                    float yValue = (float)height/pageHeight2;
                    float xPlace = (float)offsetX;
                    float yPlace = (float)pageHeight - (float)offsetY - (pageHeight2 * yValue);
                    cb.AddTemplate(page, xValue, 0, 0, yValue, xPlace, yPlace);
                    String tempOut = "PROGRESS:";
                    float tempPerc = ((float)j / objectCount) * 100;
                    int tempInt = Convert.ToInt32(tempPerc);
                    tempOut += Convert.ToString(tempInt);
                    tempOut += "/%";
                    Console.Error.WriteLine(tempOut);
                    j++;
                }
                // In per-page mode each pass closes its own document and stream here, which
                // finishes that page's file before the next pass opens a new one.
                if (singleFile == 0)
                {
                    doc.Close();
                    fs.Close();
                }
            }
            // In single-file mode the shared document is closed once, after every pass has added
            // its page.
            if (singleFile == 1)
            {
                doc.Close();
                fs.Close();
            }
        }
    }
}
