/*
 * Event data holding one ColorAction, set only by the constructor and exposed read-only through
 * Color.
 */
using EvdeVik.Cutting;
using System;

namespace EvdeVik
{
   public class ClickSetDefaultsArgs : EventArgs
   {
      private ColorAction _color;

      public ClickSetDefaultsArgs( ColorAction color )
      {
         _color = color;
      }

      public ColorAction Color { get { return _color; } }
   }
}
