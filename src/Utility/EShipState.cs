/*
 * Ship states: hit or destroyed.
 */
namespace Utility
{
    public enum EShipState
    {
        E_BeHit,
        E_Destory,
    }
}
