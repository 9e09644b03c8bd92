/*
 * Builds a single-page PDF sheet entirely inside the constructor. Page size and output path come
 * from the first Page row, margins and cell size from the first Grid row, and each CellContent row
 * fills the next grid cell. For each cell it draws artwork and cut art, caption text, a color
 * swatch, a register circle and a QR code onto named optional-content layers. Artwork and cut art
 * are either imported PDF first pages or raster images, cached by file name so repeats load once.
 * After the cells it strokes thru-cut lines along the grid boundaries on their own layer, then
 * closes the document to finish the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using PdfCompiler;

namespace GridLayout
{
    public class GridXmlSystem
    {
		public float m_dCustomerBoxSize;
		public float m_dWhitespace;

        public GridXmlSystem(NewDataSet outData)
        {
			m_dCustomerBoxSize = 80;
			m_dWhitespace = 2;
			// Only the first Page row is read; its Height and Width set the page rectangle in PDF
			// units.
			NewDataSet.PageRow pageRowData = outData.Page[0];
			double docHeight = Convert.ToDouble(pageRowData.Height);
			double docWidth = Convert.ToDouble(pageRowData.Width);
			iTextSharp.text.Rectangle rectPage1 = new iTextSharp.text.Rectangle((float)docWidth, (float)docHeight);
			Document theDocument = new Document(rectPage1);
			string strOutputFileName = pageRowData.OutputFile;
			FileStream fsOut = null;
			try
			{
				fsOut = new FileStream(strOutputFileName, FileMode.Create);
			}
			catch (System.IO.IOException e)
			{
				System.Console.Error.WriteLine("Bad output file.");
			}
			// All drawing must happen between Open here and Close at the end of the constructor.
			PdfWriter writer = PdfWriter.GetInstance(theDocument, fsOut);
			theDocument.Open();

			//layers
			PdfLayer cLayerArtwork = new PdfLayer("Artwork", writer);
			// Each PdfLayer becomes a named optional content group; anything drawn between
			// BeginLayer and EndLayer on a canvas belongs to that layer.
			PdfLayer cLayerKissCut = new PdfLayer("Kiss-cut", writer);
			PdfLayer cLayerBackground = new PdfLayer("Background", writer);
			// Register spot color with black as its alternate; fills using it pass tint 1, which
			// is full strength.
			PdfSpotColor registerColor = new PdfSpotColor("Register", 1, new BaseColor(0, 0, 0));
			PdfLayer cLayerRegister = new PdfLayer("Register", writer);

			//background box
			NewDataSet.SubStrateRow[] subRows = pageRowData.GetSubStrateRows();
			if (subRows.Length > 0)
			{
				// Write in the bottom-most layer.
				PdfContentByte content = writer.DirectContentUnder;
				// Only the first SubStrate row is used; painting on DirectContentUnder keeps this
				// full-page fill beneath everything drawn later on DirectContent.
				NewDataSet.SubStrateRow subData = subRows[0];
				int nRed = Convert.ToInt32(subData.Red);
				int nBlue = Convert.ToInt32(subData.Blue);
				int nGreen = Convert.ToInt32(subData.Green);
				BaseColor formColor = new BaseColor(nRed, nGreen, nBlue);
				// Set a single color for the entire layer.
				content.SaveState();
				content.SetColorFill(formColor);
				content.Rectangle(0, 0, rectPage1.Width - 0, rectPage1.Height - 0);
				content.Fill();
				content.RestoreState();
			}

			//initialize grid params
			NewDataSet.GridRow gridData = outData.Grid[0];
			double marginTop = Convert.ToDouble(gridData.MarginTop);
			double marginLeft = Convert.ToDouble(gridData.MarginLeft);
			double marginRight = Convert.ToDouble(gridData.MarginRight);
			double marginBottom = Convert.ToDouble(gridData.MarginBottom);
			// docWidth and docHeight now hold the area inside the margins; only the width is used
			// below, to count cells per row.
			docWidth = docWidth - marginLeft - marginRight;
			docHeight = docHeight - marginTop - marginBottom;
			double cellHeight = Convert.ToDouble(gridData.CellHeight);
			double cellWidth = Convert.ToDouble(gridData.CellWidth);
			double whitespace = 0;
			// xLoc and yLoc are the lower-left corner of the current cell, and the PDF origin is
			// the page's lower-left, so rows stack upward from the bottom margin.
			double xLoc = marginLeft + 0;
			double yLoc = marginBottom + 0;

			//list of pdf files
			List<PieceObject> pdfFiles = new List<PieceObject>();
			//list of cut files
			List<PieceObject> svgFiles = new List<PieceObject>();

			// Cells per row, truncated: a usable width of 500 with cells 160 wide gives 3. The
			// divisions in the cut section need this to be at least 1.
			int nCountAcross = (int)(docWidth / (cellWidth + whitespace));
			// Counts cells already placed in the current row; the wrap at the loop's end resets
			// it.
			int nCountDown = 0;
			//vars for finding
			NewDataSet.CellContentDataTable rowData = outData.CellContent;
			int nRowData = rowData.Count;
			for (int i = 0; i < nRowData; i++)
			{
				NewDataSet.CellContentRow aRowData = outData.CellContent[i];
				//Image
				if (!aRowData.IsImageFileNull())
				{
					string strFile = aRowData.ImageFile;
					int piece = 0;
					// Any path containing .pdf is imported as a page; every other file is loaded
					// as a raster image.
					if (strFile.Contains(".pdf"))
					{
						PdfReader reader = null;
						PdfImportedPage page = null;
						// A result of -1 means the file has no cache entry yet, so its first page
						// is imported and stored as a kind-0 entry; otherwise the stored page is
						// reused.
						int index = pdfFiles.FindIndex(new FindFile(strFile, piece).FindFilePredicate);
						if (index == -1)
						{
							try
							{
								reader = new PdfReader(strFile);
							}
							catch (System.IO.IOException e)
							{
								System.Console.Error.WriteLine("Bad data file.");
							}
							page = writer.GetImportedPage(reader, 1);
							pdfFiles.Add(new PieceObject(strFile, 0, page, piece));
						}
						else
						{
							PieceObject obj = pdfFiles[index];
							page = obj.m_page;
						}
						float nPageHeight = page.Height;
						float nPageWidth = page.Width;
						float ratio = 1;
						float scaleWidth = (float)cellWidth / nPageWidth;
						float scaleHeight = (float)cellHeight / nPageHeight;
						// Takes the smaller scale so the page fits the cell with its aspect ratio
						// kept. For example, a 400x400 page in a 200x300 cell gives 0.5 and 0.75,
						// so it is drawn at 0.5 as 200x200 at the cell's corner.
						if (scaleWidth < scaleHeight)
						{
							ratio = scaleWidth;
						}
						else
						{
							ratio = scaleHeight;
						}

						//write page to artwork layer
						PdfContentByte cArtworkCb = writer.DirectContent;
						cArtworkCb.BeginLayer(cLayerArtwork);
						cArtworkCb.AddTemplate(page, ratio, 0, 0, ratio, (float)xLoc, (float)yLoc);
						cArtworkCb.EndLayer();
					}
					else
					{
						// get a content object
						PdfContentByte canvas = writer.DirectContent;
						iTextSharp.text.Image image = null;
						int index = pdfFiles.FindIndex(new FindFile(strFile, piece).FindFilePredicate);
						if (index == -1)
						{
							// ScaleToFit stores the fitted size on the Image, and the cached
							// instance keeps it, so later uses of the file draw at the same size.
							image = iTextSharp.text.Image.GetInstance(Path.GetFullPath(strFile));
							image.ScaleToFit((float)cellWidth, (float)cellHeight);
							pdfFiles.Add(new PieceObject(strFile, 1, image, piece));
						}
						else
						{
							PieceObject obj = pdfFiles[index];
							image = obj.m_Img;
						}

						float nImgWidth = image.ScaledWidth;
						float nImgHeight = image.ScaledHeight;
						//write page to artwork layer
						canvas.BeginLayer(cLayerArtwork);
						// The matrix width,0,0,height,x,y stretches the unit image to its scaled
						// size with its lower-left at the cell corner.
						canvas.AddImage(image, nImgWidth, 0, 0, nImgHeight, (float)xLoc, (float)yLoc);
						canvas.EndLayer();
					}
				}

                //Cut
                if (!aRowData.IsCutFileNull())
                {
					string strFile = aRowData.CutFile;
					int piece = 0;
					if (strFile.Contains(".pdf"))
					{
						PdfReader reader = null;
						PdfImportedPage page = null;
						
						// Cut PDFs are looked up in their own list, separate from the artwork
						// list.
						int index = svgFiles.FindIndex(new FindFile(strFile, piece).FindFilePredicate);
						if (index == -1)
						{
							try
							{
								reader = new PdfReader(strFile);
							}
							catch (System.IO.IOException e)
							{
								System.Console.Error.WriteLine("Bad data file.");
							}
							page = writer.GetImportedPage(reader, 1);
							svgFiles.Add(new PieceObject(strFile, 0, page, piece));
						}
						else
						{
							PieceObject obj = svgFiles[index];
							page = obj.m_page;
						}
						float nPageHeight = page.Height;
						float nPageWidth = page.Width;
						float ratio = 1;
						float scaleWidth = (float)cellWidth / nPageWidth;
						float scaleHeight = (float)cellHeight / nPageHeight;
						if (scaleWidth < scaleHeight)
						{
							ratio = scaleWidth;
						}
						else
						{
							ratio = scaleHeight;
						}
						
						//write page to kiss-cut layer
						PdfContentByte cKissCutCb = writer.DirectContent;
						cKissCutCb.BeginLayer(cLayerKissCut);
						// This uses the same fit-to-cell scaling and corner as the artwork, so a
						// cut page with the same dimensions as its artwork lands exactly over it.
						cKissCutCb.AddTemplate(page, ratio, 0, 0, ratio, (float)xLoc, (float)yLoc);
						cKissCutCb.EndLayer();
					}
					else
					{
						// get a content object
						PdfContentByte canvas = writer.DirectContent;
						// Raster cut files go through the same lookup and fit-to-cell sizing as
						// artwork images but are drawn on the kiss-cut layer.
						iTextSharp.text.Image image = null;
						int index = pdfFiles.FindIndex(new FindFile(strFile, piece).FindFilePredicate);
						if (index == -1)
						{
							image = iTextSharp.text.Image.GetInstance(Path.GetFullPath(strFile));
							image.ScaleToFit((float)cellWidth, (float)cellHeight);
							pdfFiles.Add(new PieceObject(strFile, 1, image, piece));
						}
						else
						{
							PieceObject obj = pdfFiles[index];
							image = obj.m_Img;
						}
						
						float nImgWidth = image.ScaledWidth;
						float nImgHeight = image.ScaledHeight;
						//write page to kiss-cut layer
                        canvas.BeginLayer(cLayerKissCut);
						canvas.AddImage(image, nImgWidth, 0, 0, nImgHeight, (float)xLoc, (float)yLoc);
						canvas.EndLayer();
					}
                }

                //Text
				//Font
				iTextSharp.text.pdf.BaseFont bfHelvetica = BaseFont.CreateFont();
				// Labels, swatch, register mark and barcode use fixed offsets in points from the
				// cell corner, so they do not move when the cell size changes.
				PdfContentByte cTextcb = writer.DirectContent;
				cTextcb.SetTextRenderingMode(PdfContentByte.TEXT_RENDER_MODE_FILL);
				//text1
				if (!aRowData.IsNote1Null())
                {
					// Prints 1000 plus the row index, so row 5 shows 1005; Note1 only decides
					// whether the label appears.
					string strText1 = Convert.ToString(1000 + i);
					// SaveState and RestoreState keep this fill color and font from carrying into
					// later drawing.
					cTextcb.SaveState();
					cTextcb.BeginText();
					cTextcb.SetRgbColorFill(0, 0, 0);
					cTextcb.SetFontAndSize(bfHelvetica, 15);
					cTextcb.SetTextMatrix((float)xLoc + 12, (float)yLoc + 467);
					cTextcb.ShowText(strText1);
					cTextcb.EndText();
					cTextcb.RestoreState();
				}
				//text2
				if (!aRowData.IsNote2Null())
                {
					string strText1 = "Order # " + aRowData.Note2;
					cTextcb.SaveState();
					cTextcb.BeginText();
					cTextcb.SetRgbColorFill(0, 0, 0);
					cTextcb.SetFontAndSize(bfHelvetica, 15);
					cTextcb.SetTextMatrix((float)xLoc + 12, (float)yLoc + 440);
					cTextcb.ShowText(strText1);
					cTextcb.EndText();
					cTextcb.RestoreState();
				}
				//image text
				if (!aRowData.IsImageFileNull())
				{
					string strText1 = aRowData.ImageFile;
					// Strips one fixed directory prefix so only the remainder of the path is
					// printed; paths outside that directory are printed in full.
					strText1 = strText1.Replace("C:\\Users\\jdoe.EXAMPLECORP\\Downloads\\SampleClient\\", "");
					cTextcb.SaveState();
					cTextcb.BeginText();
					cTextcb.SetRgbColorFill(0, 0, 0);
					cTextcb.SetFontAndSize(bfHelvetica, 15);
					cTextcb.SetTextMatrix((float)xLoc + 144, (float)yLoc + 36);
					cTextcb.ShowText(strText1);
					cTextcb.EndText();
					cTextcb.RestoreState();
				}

				//customer color
				NewDataSet.CustomerColorRow[] customerData = aRowData.GetCustomerColorRows();
				// Only the first customer color row is used, filling a 70 by 20 box placed above
				// the labels.
				if (customerData.Length > 0)
				{
					cTextcb.SaveState();
					int nRed = 0;
					int nBlue = 0;
					int nGreen = 0;
					NewDataSet.CustomerColorRow tempData = customerData[0];
					nRed = Convert.ToInt32(tempData.Red);
					nBlue = Convert.ToInt32(tempData.Blue);
					nGreen = Convert.ToInt32(tempData.Green);
					cTextcb.SetRgbColorFill(nRed, nGreen, nBlue);
					cTextcb.Rectangle((float)xLoc + 12, (float)yLoc + 484, 70, 20);
					cTextcb.Fill();
					cTextcb.RestoreState();
				}

				//Register Marks
				if (!aRowData.IsRegMarkNull())
				{
					cTextcb.BeginLayer(cLayerRegister);
					cTextcb.SaveState();
					// Fills with the Register spot color at full tint, on the Register layer only.
					cTextcb.SetColorFill(registerColor, 1);
					//top right
					cTextcb.Circle((float)xLoc + ((float)cellWidth - 85), (float)yLoc + 495, 8.5f);
					cTextcb.Fill();
					cTextcb.RestoreState();
					cTextcb.EndLayer();
				}

				//barcode
				if (!aRowData.IsBarcodeNull())
				{
					// The text in Barcode is encoded with size hints of 58; the image is drawn at
					// its own scaled size on the artwork layer.
					BarcodeQRCode qrcode = new BarcodeQRCode(aRowData.Barcode, 58, 58, null);
					iTextSharp.text.Image qrImage = qrcode.GetImage();
					PdfContentByte cBarb = writer.DirectContent;
					float qrWidth = qrImage.ScaledWidth;
					float qrHeight = qrImage.ScaledHeight;
					cBarb.BeginLayer(cLayerArtwork);
					cBarb.AddImage(qrImage, qrWidth, 0, 0, qrHeight, (float)xLoc + 12, (float)yLoc + 380);
					cBarb.EndLayer();
				}
				nCountDown++;
				// After nCountAcross cells the position returns to the left margin and moves up
				// one cell height. With 3 across, cells 0 to 2 fill the bottom row and cell 3
				// starts the next one up.
				if (nCountDown >= nCountAcross)
				{
					nCountDown = 0;
					xLoc = marginLeft + 0;
					yLoc += cellHeight;
					yLoc += whitespace;
				}
				else
				{
					xLoc += cellWidth;
					xLoc += whitespace;
				}
			}

			pdfFiles.Clear();

			//global cut data
			//number of full rows
			int nRows = 1 + nRowData / nCountAcross;// 1 for the top edge
			// nRows counts horizontal cuts: one for the bottom edge plus one per completed row.
			// Each is lenAcross long, drawn at row boundaries from the bottom margin. For 7 cells
			// at 3 across, three full-width lines run at heights 0, 1 and 2 cells, and one partial
			// line one cell wide then tops the single leftover cell.
			float lenAcross = (float)cellWidth * nCountAcross + (float)whitespace * nCountAcross;
			int nPartial = 0;
			float partialwidth = 0;
			if (nRowData % nCountAcross > 0)
			{
				nPartial = 1;
				partialwidth = (float)cellWidth * (nRowData % nCountAcross) + (float)whitespace * (nRowData % nCountAcross);
			}
			//number of x cuts
			int nXcuts = nCountAcross + 1 - (nCountAcross - (nRowData % nCountAcross));
			// The nXcuts formula reduces to the remainder plus 1 vertical lines of full height
			// nRowLen, and nPartialX shorter lines then follow. For 7 cells at 3 across, that is 2
			// lines three cells high and then 2 lines two cells high. For 6 cells, it is 1 full
			// line and 3 partial ones, all two cells high.
			float nRowLen = (float)cellHeight * (nRowData / nCountAcross) + (float)whitespace * (nRowData / nCountAcross);
			if (nRowData % nCountAcross > 0)
			{
				nRowLen = nRowLen + (float)cellHeight + (float)whitespace;
			}
			int nPartialX = nCountAcross - (nRowData % nCountAcross);
			float nPartialLen = (float)cellHeight * (nRowData / nCountAcross) + (float)whitespace * (nRowData / nCountAcross);
			PdfContentByte cutcb = writer.DirectContent;
			PdfLayer cLayerThruCut = new PdfLayer("Thru-cut", writer);
			cutcb.BeginLayer(cLayerThruCut);
			cutcb.SaveState();
			cutcb.SetLineWidth(0.2f);
			PdfSpotColor cutColor = new PdfSpotColor("Thru-cut", 1, new BaseColor(0, 0, 0));
			// Cut lines are stroked 0.2 wide in RGB black on the Thru-cut layer.
			cutcb.SetRgbColorStroke(0, 0, 0);
			// bLeft flips after every stroke and carries across all four loops, so each line runs
			// in the opposite direction to the line before it.
			bool bLeft = false;
			float yHeight = (float)marginBottom;
			for (int i = 0; i < nRows; i++)
			{
				if (bLeft)
				{
					cutcb.MoveTo((float)marginLeft + lenAcross, yHeight);
					cutcb.LineTo((float)marginLeft, yHeight);
					bLeft = false;
				}
				else
				{
					cutcb.MoveTo((float)marginLeft, yHeight);
					cutcb.LineTo((float)marginLeft + lenAcross, yHeight);
					bLeft = true;
				}
				cutcb.Stroke();
				yHeight += (float)whitespace + (float)cellHeight;
			}
			//partial
			for (int i = 0; i < nPartial; i++)
			{
				if (bLeft)
				{
					cutcb.MoveTo((float)marginLeft + partialwidth, yHeight);
					cutcb.LineTo((float)marginLeft, yHeight);
					bLeft = false;
				}
				else
				{
					cutcb.MoveTo((float)marginLeft, yHeight);
					cutcb.LineTo((float)marginLeft + partialwidth, yHeight);
					bLeft = true;
				}
				cutcb.Stroke();
				yHeight += (float)whitespace + (float)cellHeight;
			}
			//x cuts
			float xWidth = (float)marginLeft;
			for (int i = 0; i < nXcuts; i++)
			{
				if (bLeft)
				{
					cutcb.MoveTo(xWidth, (float)marginBottom + nRowLen);
					cutcb.LineTo(xWidth, (float)marginBottom);
					bLeft = false;
				}
				else
				{
					cutcb.MoveTo(xWidth, (float)marginBottom);
					cutcb.LineTo(xWidth, (float)marginBottom + nRowLen);
					bLeft = true;
				}
				cutcb.Stroke();
				xWidth += (float)whitespace + (float)cellWidth;
			}
			//partial
			for (int i = 0; i < nPartialX; i++)
			{
				if (bLeft)
				{
					cutcb.MoveTo(xWidth, (float)marginBottom + nPartialLen);
					cutcb.LineTo(xWidth, (float)marginBottom);
					bLeft = false;
				}
				else
				{
					cutcb.MoveTo(xWidth, (float)marginBottom);
					cutcb.LineTo(xWidth, (float)marginBottom + nPartialLen);
					bLeft = true;
				}
				cutcb.Stroke();
				xWidth += (float)whitespace + (float)cellWidth;
			}
			cutcb.RestoreState();
			cutcb.EndLayer();

			// Closing the document writes the page, its layers and all drawing to the output
			// stream.
			theDocument.Close();
        }
    }
}
