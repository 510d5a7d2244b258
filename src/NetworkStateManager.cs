/*
 * Tracks internet connectivity for the whole game through static state backed by one scene
 * instance. A ping with a frame-counted timeout runs at Start, then every
 * m_continous_test_interval_seconds and on application resume; callers can also ask for one. Each
 * result fires the queued ping listeners, and fires connected listeners only when the stored flag
 * flips. Only one ping runs at a time. If the device reports no reachability, or no instance
 * exists, the failure path runs at once without pinging.
 */
using System;
using System.Collections;
using UnityEngine;

public class NetworkStateManager : MonoBehaviour
{
    /// <summary>
    /// Connected listeners fire only on a transition. Ping listeners are cleared and then fire
    /// once, so a listener may ask for the next ping.
    /// </summary>
    private static System.Action<bool> s_connected_event;//( bool connected ) 
    private static System.Action<bool> s_ping_event;//( bool success ) 

    /// <summary>
    /// Starts false, so the first successful ping reports connected(true) to listeners.
    /// </summary>
    private static bool s_is_connected = false;
    /// <summary>
    /// Shared by all instances so overlapping pings are skipped.
    /// </summary>
    private static bool s_ping_in_progress = false;

    private static NetworkStateManager s_instance;

    [SerializeField]
    private string m_address = "8.8.8.8";
    [SerializeField]
    private float m_continous_test_interval_seconds = 600f;
    [SerializeField]
    private float m_timeout_seconds = 1f;

    public void Awake()
    {
        // The first instance wins; a later one logs and skips the resume subscription, but its
        // Start still begins its own ping loop.
        if (!s_instance)
        {
            s_instance = this;
            SessionManager.on_application_resume_event += on_application_resume;
        }
        else
        {
            Debug.LogError("more than one NetworkStateManager in scene");
        }
    }

    public static NetworkStateManager get_instance()
    {
        return s_instance;
    }

    public void Start()
    {
        StartCoroutine(continuous_connection_test_coroutine());
    }

    #region public API
    public static bool is_connected()
    {
        return s_is_connected;
    }

    public static void ping_static( System.Action<bool> ping_event )
    {
        // With no instance no coroutine can run, so the call is treated as a failed ping.
        if (s_instance != null)
        {
            s_instance.ping(ping_event);
        }
        else
        {
            if (s_connected_event != null)
            {
                if (s_is_connected) { s_connected_event( false ); }
            }
            s_is_connected = false;

            if (s_ping_event != null)
            {
                System.Action<bool> ping_listeners = s_ping_event;
                s_ping_event = null;
                ping_listeners( false );
            }
        }
    }

    public void ping( System.Action<bool> ping_event )
    {
        if ( ping_event != null )
        {
            // Added even while a ping is running, so the listener receives that ping's result.
            s_ping_event += ping_event;
        }

        if (!s_ping_in_progress)
        {
            // With no reachability, failure is reported at once without creating a Ping.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                if (s_connected_event != null)
                {
                    if (s_is_connected) { s_connected_event( false ); }
                }
                s_is_connected = false;
                
                if (s_ping_event != null)
                {
                    System.Action<bool> ping_listeners = s_ping_event;
                    s_ping_event = null;
                    ping_listeners( false );
                }
                return;
            }

            StartCoroutine(ping_coroutine(true));
        }
    }

    private IEnumerator ping_coroutine(bool ping_event)
    {
        s_ping_in_progress = true;
        float timer = 0f;
        // On timeout, ping_complete gets -1, which is the failure value.
        Ping ping = new Ping(m_address);
        while (!ping.isDone)
        {
            timer += Time.deltaTime;
            // Accumulates frame deltaTime, so the timeout follows game time, not wall-clock time.
            if (timer > m_timeout_seconds)
            {
                ping_complete(-1);
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }
        ping_complete(ping.time);
    }

    private void ping_complete(int time)
    {
        // Cleared first, so a listener called below can start a new ping.
        s_ping_in_progress = false;
        // try to make ping into the trigger for connection established or lost notifications
        if (time >= 0)
        {
            if (s_ping_event != null)
            {
                System.Action<bool> ping_listeners = s_ping_event;
                s_ping_event = null;
                ping_listeners( true );
            }
            if (s_connected_event != null)
            {
                // Connected listeners run before s_is_connected is updated, so is_connected()
                // inside them still returns the old state.
                if ( ! s_is_connected ) { s_connected_event( true ); }
            }
            s_is_connected = true;
        }
        else
        {
            if (s_ping_event != null)
            {
                System.Action<bool> ping_listeners = s_ping_event;
                s_ping_event = null;
                ping_listeners( false );
            }
            if (s_connected_event != null)
            {
                if ( s_is_connected ) { s_connected_event( false ); }
            }
            s_is_connected = false;
        }
    }

    public static void add_connected_event(System.Action<bool> connected_event)
    {
        // Static, so subscribers can register before any instance exists.
        s_connected_event += connected_event;
    }
    
    public static void remove_connected_event(System.Action<bool> connected_event)
    {
        s_connected_event -= connected_event;
    }
    
    public static void clear_connected_event()
    {
        // Drops every connected subscriber at once.
        s_connected_event = null;
    }
    #endregion public API

    #region internal methods
    private IEnumerator continuous_connection_test_coroutine()
    {
        // Runs for as long as the component lives; the first ping is at Start.
        while ( true )
        {
            ping(null);
            yield return new WaitForSeconds(m_continous_test_interval_seconds);
        }
    }

    private void on_application_resume(bool start_new_session)
    {
        // A resume forces a fresh check instead of waiting for the next interval.
        ping(null);
    }
    #endregion internal methods
}
