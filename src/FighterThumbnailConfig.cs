/*
 * Poses a fighter for its thumbnail in two steps. Thumbnail calls PreApplyConfig before any frame
 * wait; it sets up blinking and starts the named animation. ApplyConfig runs after the object is
 * reparented under the manager; it places the object like the default config and can hide both
 * weapon anchors.
 */
using UnityEngine;

[System.Serializable]
public class FighterThumbnailConfig : DefaultThumbnailConfig
{
    public string animationName;
    public bool doBlink;
    public bool showWeapon = true;

    public override void PreApplyConfig(GameObject _gameObject, Camera _camera)
    {
        base.PreApplyConfig(_gameObject, _camera);

        BlinkController blinkController = _gameObject.GetComponent<BlinkController>();
        if (blinkController != null)
        {
            // Without blinking, the controller stays enabled only if its
            // setStartPositionInThumbnails flag is set.
            if (doBlink)
                blinkController.StartBlinking();
            else
                blinkController.enabled = blinkController.setStartPositionInThumbnails;
        }

        // Play animation
        Animator animator = _gameObject.GetComponent<Animator>();
        if (animator != null)
        {
            // Plays the state named by animationName on the default layer, starting from its
            // beginning.
            animator.Play(animationName);
        }
    }

    public override void ApplyConfig(GameObject _gameObject, Camera _camera)
    {
        base.ApplyConfig(_gameObject, _camera);

        if (!showWeapon)
        {
            // Hide weapons when thumbnail is being taken
            FighterEquipment fighterEquipment = _gameObject.GetComponent<FighterEquipment>();
            if (fighterEquipment != null)
            {
                // Only the anchor objects are deactivated, so anything parented under them is
                // hidden as well.
                Transform leftItemAnchor = fighterEquipment.GetItemAnchor(SlotType.LeftWeapon);
                leftItemAnchor.gameObject.SetActive(false);

                Transform rightItemAnchor = fighterEquipment.GetItemAnchor(SlotType.RightWeapon);
                rightItemAnchor.gameObject.SetActive(false);
            }
        }
    }
}
