/*
 * Animates four arrows around a building being moved. Setup runs once per instance, builds a
 * looping DOTween sequence with this component as its id, then parks the object. Attach parents
 * the object under the building, places the arrows from its footprint and plays the tagged tweens.
 * Detach pauses them and returns the object to its original parent, inactive.
 */
using UnityEngine;
using DG.Tweening;

public class MovingBuildingArrows : MonoBehaviour {

    public float arrowSize = 3f;
    public Transform[] arrows;
    public Vector3 offset = new Vector3(0f, 5f, 0f);

    Building myBuilding;
    float squareSize;
    Transform originalTr;

    public void Setup( Transform _transform, float _squareSize )
    {
        // originalTr also serves as the run-once guard.
        if (originalTr != null) return;
        originalTr = _transform;
        squareSize = _squareSize;

        float time = 0.7f;
        float distance = 1f;

        // The id lets DOTween.Play and Pause in Attach and Detach target this sequence.
        Sequence seq = DOTween.Sequence().SetId(this);
        // Each arrow moves 1 unit relative to its position over 0.7 s, and the endless Yoyo loop
        // moves it back.
        seq.Insert(0, arrows[0].DOLocalMove(Vector3.left * distance, time).SetRelative().SetEase(Ease.OutBack));
        seq.Insert(0, arrows[1].DOLocalMove(Vector3.forward * distance, time).SetRelative().SetEase(Ease.OutBack));
        seq.Insert(0, arrows[2].DOLocalMove(Vector3.right * distance, time).SetRelative().SetEase(Ease.OutBack));
        seq.Insert(0, arrows[3].DOLocalMove(Vector3.back * distance, time).SetRelative().SetEase(Ease.OutBack));
        seq.SetLoops( -1, LoopType.Yoyo );

        Detach();
    }

    public void Attach(Building _selectedBuilding)
    {
        myBuilding = _selectedBuilding;

        transform.parent = myBuilding.transform;
        transform.localPosition = Vector3.zero;
        gameObject.SetActive(true);

        // For example, squareSize 2 and xSize 5 give lineXpos 2, so arrows[0] sits 2 + 3 = 5 to
        // the left plus offset.
        float lineXpos = squareSize*myBuilding.xSize/5f;
        float lineYpos = squareSize*myBuilding.ySize/5f;

        // arrows[0..3] are placed left, forward, right and back, matching the directions in the
        // Setup sequence.
        arrows[0].localPosition = Vector3.left * (lineXpos + arrowSize) + offset;
        arrows[1].localPosition = Vector3.forward * (lineYpos + arrowSize) + offset;
        arrows[2].localPosition = Vector3.right * (lineXpos + arrowSize) + offset;
        arrows[3].localPosition = Vector3.back * (lineYpos + arrowSize) + offset;

        DOTween.Play(this);
    }

    public void Detach()
    {
        DOTween.Pause(this);
        transform.parent = originalTr;
        gameObject.SetActive(false);
    }

   
}
