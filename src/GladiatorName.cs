/*
 * Puts a fighter's name in a TextMesh above its head and turns it to face the main camera every
 * frame. It hides itself and drops its kill listener when the fighter dies. Initialize must run
 * before the first Update, because it caches the camera transform.
 */
using UnityEngine;

public class GladiatorName : MonoBehaviour
{
    AbstractFighter fighter;
    Transform cachedCamera;

    public Vector3 offsetFromHead = Vector3.zero;

    void OnDisable()
    {
        fighter.MyLifeModule.OnKill -= HandleOnKill;
    }

    void Update()
    {
        // Copying the camera's forward vector makes the text face the same way as the camera, so
        // it reads upright from the viewer's side.
        transform.forward = cachedCamera.forward;
    }

    public void Initialize(AbstractFighter _fighter)
    {
        fighter = _fighter;
        fighter.MyLifeModule.OnKill += HandleOnKill;

        transform.SetParent(_fighter.MyTransform, false);
        // The position is local to the fighter, so the name moves with it.
        transform.localPosition = fighter.GetHeadPoint(true) + offsetFromHead;

        cachedCamera = Camera.main.transform;

        SetName(_fighter.GetFighterName());
    }

    void HandleOnKill(GameObject _who)
    {
        fighter.MyLifeModule.OnKill -= HandleOnKill;
        gameObject.SetActive(false);
    }

    void SetName(string _name)
    {
        GetComponent<TextMesh>().text = _name;
    }
}
