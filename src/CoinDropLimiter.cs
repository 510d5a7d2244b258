/*
 * Limits coin drops with a row of indicator sprites, where each drop uses up one indicator until a
 * regeneration time has passed. update_indicator_limit builds or resizes the centred row, reusing
 * existing renderers and instantiating or destroying the rest. remove_indicator records one expiry
 * time per drop, and Update drops expired times and shows only as many foregrounds, from the left,
 * as remain available. The out-of-indicators flash is guarded by a static flag, so it is shared by
 * every instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class CoinDropLimiter : MonoBehaviour
{
    [SerializeField] private float m_indicator_spacing = 0.05f;
    
    [SerializeField] private Renderer m_indicator_active;
    [SerializeField] private Renderer m_indicator_background;
    [SerializeField] private PlatformFloat m_indicator_regeneration_time;
    
    [SerializeField] private float m_indicator_background_offset_z = 0.01f;
    
    [SerializeField] private Vector3 m_out_of_indicators_flash_scale;
    
    private List<Renderer> m_indicator_backgrounds = new List<Renderer>();
    private List<Renderer> m_indicator_foregrounds = new List<Renderer>();
    /// <summary>
    /// One entry per used indicator, so the list's count is the number in use; entries are removed
    /// in Update once Time.time reaches them.
    /// </summary>
    private List<float> m_indicator_expire_times = new List<float>();
    
    #region Number of coins the player can drop
    private int DEFAULT_INDICATOR_LIMIT = 4;
    private int IPAD_OR_OVER_50_COINS_INDICATOR_LIMIT = 5;
    #endregion
    
    /// <summary>
    /// Static, so while one flash is running, calls from any limiter are ignored.
    /// </summary>
    private static bool m_out_of_indicators_sfx_active = false;
    
    public void Start()
    {
        update_indicator_limit();
    }

    public void update_indicator_limit()
    {
        int new_indicator_limit;
        
        // Gives 5 indicators on iPad or at 50 or more coins, otherwise 4; this can also shrink the
        // row if the coin count falls.
        if (Platforms.platform == Platform.IPAD || State.player_coins >= 50)
        {
            new_indicator_limit = IPAD_OR_OVER_50_COINS_INDICATOR_LIMIT;
        }
        else
        {
            new_indicator_limit = DEFAULT_INDICATOR_LIMIT;
        }
        
        int current_size = get_total_indicators();
        
        if (new_indicator_limit == current_size)
        {
            return;
        }
        
        List<Renderer> new_indicator_foregrounds = new List<Renderer>();
        List<Renderer> new_indicator_backgrounds = new List<Renderer>();
        
        float indicator_width = m_indicator_active.bounds.size.x;
        
        Vector3 iter_pos = transform.position;
        
        // Moves the start left so the row is centred on this transform; integer division is
        // intended, e.g. limit 5 starts 2 steps left (positions -2..2), while limit 4 starts 1
        // step left plus the half step below (-1.5, -0.5, 0.5, 1.5).
        iter_pos.x -= ((new_indicator_limit - 1) / 2) * (m_indicator_spacing + indicator_width);
        
        if((new_indicator_limit & 1) == 0)
        {
            iter_pos.x -= (m_indicator_spacing + indicator_width) * 0.5f;
        }
        
        for (int item_index = 0; item_index < new_indicator_limit; item_index++)
        {
            // Existing renderers are kept and repositioned along with the new ones, so growing the
            // row re-centres the old indicators too.
            if (item_index < current_size)
            {
            	new_indicator_foregrounds.Add(m_indicator_foregrounds[item_index]);
                new_indicator_backgrounds.Add(m_indicator_backgrounds[item_index]);
            }
            else
            {
            	new_indicator_foregrounds.Add((Renderer) Instantiate(m_indicator_active));
                new_indicator_backgrounds.Add((Renderer) Instantiate(m_indicator_background));
            }
            
            new_indicator_foregrounds[item_index].transform.position = iter_pos;
            new_indicator_foregrounds[item_index].transform.rotation = m_indicator_active.transform.rotation;
            new_indicator_foregrounds[item_index].transform.parent = transform;
            
            // Backgrounds sit at the same x and y but are pushed back in z by the offset.
            new_indicator_backgrounds[item_index].transform.position = iter_pos + new Vector3(0f, 0f, m_indicator_background_offset_z);
            new_indicator_backgrounds[item_index].transform.rotation = m_indicator_background.transform.rotation;
            new_indicator_backgrounds[item_index].transform.parent = transform;
            
            iter_pos.x += indicator_width + m_indicator_spacing;
        }
        
        // When shrinking, the surplus renderers past the new limit are destroyed; the expiry list
        // is not trimmed, so available count may clamp to zero until those times expire.
        if (new_indicator_limit < current_size)
        {
            for (int item_index = new_indicator_limit; item_index < current_size; item_index++)
            {
            	Destroy(m_indicator_foregrounds[item_index].gameObject);
            	Destroy(m_indicator_backgrounds[item_index].gameObject);
            }
        }
        
        m_indicator_foregrounds = new_indicator_foregrounds;
        m_indicator_backgrounds = new_indicator_backgrounds;
    }

    public void remove_indicator()
    {
        // remove_indicator is only ever called when you drop a coin.
        if(get_num_available_indicators() <= 0)
        {
            return;
        }
        
        // Expiry is now plus the platform regeneration time; the check above ignores drops when
        // nothing is available.
        m_indicator_expire_times.Add(Time.time + m_indicator_regeneration_time.Value);
    }
    
    public void activate_out_of_indicators_sfx()
    {
        StartCoroutine(activate_out_of_indicators_sfx_coroutine());
    }
    
    private IEnumerator activate_out_of_indicators_sfx_coroutine()
    {
        // Check out of indicator sfx
        if(!m_out_of_indicators_sfx_active)
        {
            m_out_of_indicators_sfx_active = true;
            State.sound_script.play_menu_sfx("max_coins_placed");
            
            // The restore scale is taken from the background template, not from the instance being
            // flashed.
            Vector3 original_scale = m_indicator_background.transform.localScale;
        
            // Flashy
            m_indicator_backgrounds[0].transform.localScale = m_out_of_indicators_flash_scale;
            // Only the first background is flashed; with two 0.2 second waits, the flag clears
            // after 0.4 seconds.
            yield return new WaitForSeconds(0.2f);
            m_indicator_backgrounds[0].transform.localScale = original_scale;
            yield return new WaitForSeconds(0.2f);

            m_out_of_indicators_sfx_active = false;
        }
    }
    
    public int get_num_available_indicators()
    {
        // Clamped so used entries left over after a shrink cannot give a negative count.
        return Mathf.Max(get_total_indicators() - get_num_used_indicators(), 0);
    }
    
    public int get_num_used_indicators()
    {
        return m_indicator_expire_times != null ? m_indicator_expire_times.Count : 0;
    }
    
    private int get_total_indicators()
    {
        return m_indicator_foregrounds != null ? m_indicator_foregrounds.Count : 0;
    }
    
    public void Update()
    {
        // Free up every indicator that has expired
        for (int i = m_indicator_expire_times.Count - 1; i >= 0; i--)
        {
            // Walking backwards lets RemoveAt run without skipping the entry that shifts into the
            // removed slot.
            if (Time.time >= m_indicator_expire_times[i])
            {
                m_indicator_expire_times.RemoveAt(i);
            }
        }
        
        int num_available_indicators = get_num_available_indicators();
        for (int i = 0; i < m_indicator_foregrounds.Count; i++)
        {
            // Available indicators stay lit from the left, e.g. 5 total with 2 used shows indices
            // 0 to 2 and hides 3 and 4.
            if (i >= num_available_indicators)
            {
                m_indicator_foregrounds[i].enabled = false;
            }
            else
            {
                m_indicator_foregrounds[i].enabled = true;
            }
        }
    }
}
