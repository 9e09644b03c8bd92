/*
 * Models cut geometry as nested lists. CutObjects holds CutObject entries, each a list of
 * CutPolygon, each a list of CutSubPolygon, each a list of CutVertex points. A CutObject adds a
 * half-cut flag and a colour, which default to false and black. A CutSubPolygon adds a Closed
 * flag, which defaults to false.
 */
using System;
using System.Collections.Generic;

namespace NativeCuttingNest
{ 
    /// <summary>
    /// The fields are set only in the constructor, and the third argument becomes the bulge of the
    /// segment that starts at this vertex.
    /// </summary>
    public class CutVertex
    {
        private double m_dX;
        private double m_dY;
        private Double m_dBulge;

        public CutVertex(double x, double y, double d)
        { 
            m_dX = x;
            m_dY = y;
            m_dBulge = d;
        }

        public double GetX()
        { 
            return m_dX;
        }

        public double GetY()
        {
            return m_dY;
        }

        public double GetBulge()
        { 
            return m_dBulge;
        }
    }

    public class CutSubPolygon : List<CutVertex>
    {
        public Boolean Closed { get; set; }
        public CutSubPolygon()
        { 
        }
    }

    public class CutPolygon : List<CutSubPolygon>
    { 
        public CutPolygon()
        { 
        }
    }

    public class CutObject : List<CutPolygon>
    {
        public Boolean Halfcut { get; set; }
        public System.Drawing.Color CutColor { get; set; }

        public CutObject() 
        {
            Halfcut = false;
            CutColor = System.Drawing.Color.Black;
        }
    }

    public class CutObjects : List<CutObject>
    { 
        public CutObjects() 
        {
        }
    }
}
