/*
 * Test harness: pressing Space builds AI fighter data for each configured input and spawns the
 * fighters asynchronously in a row starting at position1.
 */
using UnityEngine;
using System.Collections;

public class FightersGeneratorTester : MonoBehaviour {
    public FighterGenerationInput[] fighterGenerationInput;

    public Vector3 position1;
    public Vector3 position2;
    public bool enemies = false;
    public bool useIncrmentPower;
    public bool usePosePurchase = true;
    public string posePurchase = "PosePurchase0";

    // Update is called once per frame
    void Update () {
        if(Input.GetKeyDown(KeyCode.Space)){
            // This is the plain distance between the two positions; dividing it by the input count
            // gives the spacing. For example, 10 units with 4 inputs places fighters at 0, 2.5, 5
            // and 7.5 along world +x from position1, whichever way position2 lies.
            var sqrDist = Vector3.Magnitude(position2 - position1);
            var space = sqrDist / fighterGenerationInput.Length;
            int auxPow = 10;
            for(int i = 0; i < fighterGenerationInput.Length; i ++){
                var input = fighterGenerationInput[i];
                if(useIncrmentPower){
                    // Ramps power by index, giving 0, 25, 50 and so on; the starting value of 10
                    // is always overwritten by one of the two branches.
                    auxPow = i * 25;
                }else{
                    auxPow = input.power;
                }
                var fd = FighterManager.Instance.GenerateAIFighterData(input.type, 0, auxPow, false, 1, input.fighterPreset, enemies, null);
                // A for loop shares one variable across its iterations, so the callback needs this
                // copy to place each fighter at its own index.
                var auxIndex = i;// To pass to delegate

                FighterManager.Instance.InstantiateAsyncFighter(i.ToString(), fd, true, true, (arg1, arg2) =>{
                    arg1.transform.position = position1 + (Vector3.right * space * auxIndex);
                }
                , null, FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.STATS, FIGHTER_PREFABS.CITY);
            }
        }
    }

    IEnumerator SetMenuPose(){
        yield return new WaitForEndOfFrame();
        var list = FindObjectsOfType<Animator>();
        foreach(var anim in list){
            var mw = anim.GetComponent<Weapon>();//We don't want to play on weapon
            if(mw == null){
                anim.Play(posePurchase);
            }
        }
    }

    [System.Serializable]
    public class FighterGenerationInput {
        public FighterTypes type;
        public int power;
        public FighterPresetSO fighterPreset;
    }
}
