/*
 * Holds the pieces used to build a PDF with iTextSharp. A PieceObject records one source page,
 * either an imported PDF page or an image, with its file name and page number. CutLayer pairs a
 * name with a PdfLayer. FindFile and FindLayer store a search key and expose a bool predicate that
 * fits a Predicate<T> delegate for matching pieces or layers.
 */
using System;
using iTextSharp.text.pdf;
using iTextSharp.text;

namespace PdfCompiler
{
    public class PieceObject
    {
        public string m_FileName;		//文件名
        public int m_Type;        //OC_PDF or OC_IMG     
        public PdfImportedPage m_page;		//PDF文書
        public PdfReader m_Reader;
        public Image m_Img;			//画像
        public int m_nPageNum;		//ページ数

        /// <summary>
        /// m_Img stays null here, and m_Reader is set to null, so nothing holds on to the page's
        /// reader.
        /// </summary>
        public PieceObject(string flieName, int nType, PdfImportedPage page, int nPageNum)
        {
            m_FileName = flieName;
            m_Type = nType;
            m_page = page;
            m_nPageNum = nPageNum;
            m_Reader = null;
        }
        
        /// <summary>
        /// Keeps the reader that produced the imported page alongside it.
        /// </summary>
        public PieceObject(string flieName, int nType, PdfImportedPage page, PdfReader reader, int nPageNum)
        {
            m_FileName = flieName;
            m_Type = nType;
            m_page = page;
            m_nPageNum = nPageNum;
            m_Reader = reader;
        }

        public PieceObject(string fileName, int nType, Image image, int nPageNum)
        {
            m_FileName = fileName;
            m_Type = nType;
            m_Img = image;
            m_nPageNum = nPageNum;
            m_Reader = null;
        }

        /// <summary>
        /// Copies only the payload that matches the type code: 0 copies m_page and 1 copies m_Img;
        /// any other code leaves both null. All references are shared, not cloned.
        /// </summary>
        public PieceObject(PieceObject otherPiece)
        {
            m_FileName = otherPiece.m_FileName;
            m_Type = otherPiece.m_Type;
            switch(m_Type)
            {
                case 0:
                    m_page = otherPiece.m_page;
                    break;
                case 1:
                    m_Img = otherPiece.m_Img;
                    break;
                default:
                    break;
            }
            m_nPageNum = otherPiece.m_nPageNum;
            m_Reader = otherPiece.m_Reader;
        }
    }

    public class FindFile
    {
        private string fileName;
        private int nPageNum;
        public FindFile(string fName, int nPageNum)
        {
            this.fileName = fName;
            this.nPageNum = nPageNum;
        }

        /// <summary>
        /// Matches only when both the page number and the file name are equal; the string
        /// comparison is ordinal and case-sensitive. A null piece throws.
        /// </summary>
        public bool FindFilePredicate(PieceObject piece)
        {
            if (piece == null)
            {
                throw new ArgumentNullException("PieceObject");
            }
            return piece.m_nPageNum == nPageNum && piece.m_FileName == fileName;
        }
    }

    public class FindLayer
    {
        private string layerName;
        public FindLayer(string layerName)
        {
            this.layerName = layerName;
        }

        /// <summary>
        /// Exact, case-sensitive name match; a null layer throws.
        /// </summary>
        public bool FindLayerPredicate(CutLayer layer)
        {
            if (layer == null)
            {
                throw new ArgumentNullException("CutLayer");
            }
            return layer.m_LayerName == layerName;
        }
    }

    public class CutLayer
    {
        public string m_LayerName;       ///< レイヤ名
        public PdfLayer m_Layer;            ///< レイヤ
        public CutLayer(String layerName, PdfLayer Layer)
        {
            m_LayerName = layerName;
            m_Layer = Layer;
        }

        public CutLayer(CutLayer other)
        {
            m_Layer = other.m_Layer;
            m_LayerName = other.m_LayerName;
        }
    }
}
