/*
 * Handles a coin's first entry into this trigger: a Giant coin shakes the machine and runs its
 * landing effects; a Gold coin gets a landing sound, the silver bonus check and, on iPhone, one
 * second of lower friction.
 */
using UnityEngine;

public class CoinLandingTrigger : MonoBehaviour
{
    private const float SECONDS_TO_DECREASE_FRICTION = 1.0f; // seconds
    
    void OnTriggerEnter(Collider OtherCollider)
    {
        Coin coinScript = OtherCollider.GetComponent<Coin>();
        if(!coinScript) return;

        if(coinScript.IsDown) return;

        if(coinScript.is_coin_type(Coin.Type.Giant))
        {
            State.spawner_script.do_earthquake();
            coinScript.do_giant_coin_landing_effects();
        }
        else if(coinScript.IsCategoryBasicCoin)
        {
            if(Platforms.platform == Platform.iPhone)
            coinScript.temporarily_decrease_friction(SECONDS_TO_DECREASE_FRICTION);

            Coin.play_coin_landing_sound();

            State.spawner_script.silver_coin_collection_bonus(coinScript);
        }
        
        // Every coin is marked down, whatever its type.
        coinScript.set_down(true);
    }
}
