/*
 * Resets a plant's growth zone, proximity animation and 2D animation in one call; the charge
 * sprite is reset only when assigned, while the other three references must be set.
 */
using UnityEngine;
public class DeclencheurChargePlante : MonoBehaviour
{
    public ZoneDePousse zoneDePousse;
    public AnimationParProximite animParProximite;
    public Anim2D animdeuxdee;
    public SpriteChargeCamera spriteCharge;

    public void ReinitialiserPousse()
    {
        zoneDePousse.ReinitialiserPousse();
        animParProximite.ReinitialiserProgression();
        animdeuxdee.Desactiver();
        
        if (spriteCharge != null)
            spriteCharge.Reinitialiser();
    }
}
