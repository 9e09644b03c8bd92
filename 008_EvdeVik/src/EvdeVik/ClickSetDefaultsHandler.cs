/*
 * Signature for handlers that receive the sender and a ClickSetDefaultsArgs carrying a
 * ColorAction.
 */
namespace EvdeVik
{
   public delegate void ClickSetDefaultsHandler( object sender, ClickSetDefaultsArgs args );
}
