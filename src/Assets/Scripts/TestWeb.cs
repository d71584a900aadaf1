/*
 * Draws a column of debug buttons with Unity's immediate-mode GUI, and each button sends one fixed
 * request to the game server through the WebProtocolManager singleton. Every handler follows the
 * same pattern: it builds a ToServer request, wraps the reply handling in a ResponseDelegate that
 * casts the generic Response to the matching ToClient type and treats code 0 as success, then
 * calls SendRequest with the current server address. Button placement relies on the buttonCount
 * and buttonLineCount counters, which NextLine and ResetButtons update during each OnGUI pass. A
 * successful save can start coroutines that fetch linked XML files with a ten-second timeout.
 */
using System;
using System.Collections;
using SimpleJSON;
using WebProtocol;
using UnityEngine;

public class TestWeb : MonoBehaviour
{
    /// <summary>
    /// Receives the downloaded text, or null when the download fails or times out.
    /// </summary>
    public delegate void OnDownloadXMLCallback(string text);
        
    /// <summary>
    /// Number of buttons already placed on the current row during this OnGUI pass; Button
    /// increments it before computing the x position.
    /// </summary>
    private int buttonCount = 0;
    /// <summary>
    /// Zero-based row index used for the y position; NextLine advances it and ResetButtons returns
    /// it to 0.
    /// </summary>
    private int buttonLineCount = 0;
    private Vector2 begin = new Vector2(10f, 10f);
    /// <summary>
    /// Button size before Start halves it, so buttons are drawn at 120 by 60.
    /// </summary>
    private Vector2 size = new Vector2(240f, 120f);
    /// <summary>
    /// Horizontal and vertical spacing added between neighbouring buttons and rows.
    /// </summary>
    private Vector2 gap = new Vector2(10f, 30f);

    /// <summary>
    /// Calls AuthorizeManager.GetServerAddress on every access, so each request uses the address
    /// current at click time.
    /// </summary>
    private string _hostname => AuthorizeManager.GetServerAddress();

    /// <summary>
    /// Starts a new row, so the next Button call lands in the first column of the following line.
    /// </summary>
    private void NextLine()
    {
        buttonCount = 0;
        buttonLineCount++;
    }

    /// <summary>
    /// Called at the end of OnGUI so the next pass lays out from the top-left again; without it,
    /// rows would keep drifting downward on every repaint.
    /// </summary>
    private void ResetButtons()
    {
        buttonCount = 0;
        buttonLineCount = 0;
    }

    /// <summary>
    /// Places the next button in the current row and returns true on the pass where it is clicked.
    /// With size 120x60, the second button on row 3 gets x = 10 + 1 * (120 + 10) = 140 and y = 10 +
    /// 3 * (60 + 30) = 280.
    /// </summary>
    private bool Button(string title)
    {
        // Incremented whether or not the button is clicked, so every call reserves a slot and the
        // layout stays stable between passes.
        buttonCount++;
        return GUI.Button(new Rect(this.begin.x + (this.buttonCount - 1) * (this.size.x + this.gap.x), this.begin.y + this.buttonLineCount * (this.size.y + this.gap.y), this.size.x, this.size.y), title);
    }

    // Use this for initialization
    private void Start()
    {
        // Halves 240x120 to 120x60 once, before the buttons are drawn at this size.
        this.size *= 0.5f;
    }

    // Update is called once per frame
    private void Update()
    {

    }

    /// <summary>
    /// The rows come out as: test web; authorized v3; save v3; purchase; awake timeattack, add rank
    /// v2 and get rank sharing one row; a second purchase; then get mail with accept mail beside
    /// it.
    /// </summary>
    private void OnGUI()
    {
        if (this.Button("test web"))
        {
            WebProtocolManager webManager = WebProtocolManager.Instance();

            ToServer.Test request = new ToServer.Test();
            // Only checks the result code; both branches are empty, so the reply is received but
            // nothing is done with it.
            WebProtocolManager.ResponseDelegate responseDelegate = delegate(Response res)
            {
                ToClient.Test response = res as ToClient.Test;

                if (0 == response.code)
                {
                }
                else
                {
                }
            };


            



            webManager.SendRequest(_hostname, request, responseDelegate);
        }
        this.NextLine();
        if (this.Button("authorized v3"))
        {
            WebProtocolManager webManager = WebProtocolManager.Instance();


            ToServer.AuthorizedV2 request = new ToServer.AuthorizedV2();
            // Sends a fixed external id; on success the callback logs the share_key returned by
            // the server.
            request.extern_id = "gamecenter!";

            WebProtocolManager.ResponseDelegate responseDelegate = delegate (Response res)
            {
                ToClient.Authorized response = res as ToClient.Authorized;

                if (0 == response.code)
                {
                    UnityEngine.Debug.Log(response.share_key);
                }
                else
                {
                }
            };

            webManager.SendRequest(_hostname, request, responseDelegate);
        }

        this.NextLine();
        if (this.Button("save v3"))
        {
            WebProtocolManager webManager = WebProtocolManager.Instance();

            // Fills the four dictionaries of the save request (checksum, user, items, general,
            // achievement groups) with fixed or random test values before sending.
            ToServer.SaveV2 request = new ToServer.SaveV2();
            // Checksums are sent per data table; the server reply can carry download links for
            // tables, which the callback fetches.
            request.checksum.Add("armor", "f35b58a88197dfb92bdb302ee6419184");
            request.checksum.Add("weapon", "f5254b68a8dd2b2de7c5b641f0c5fa0f");
            request.checksum.Add("local_en", "");

            request.user.Add("level", 1);
            request.user.Add("exp", 1);
            request.user.Add("gold", 1);
            request.user.Add("time_ticket", 2);
            request.user.Add("way_point", 1);
            request.user.Add("next_way_point", 2);
            request.user.Add("get_way_point", 3);
            request.user.Add("health_point", 1);
            request.user.Add("attack_point", 1);
            request.user.Add("fatality_point", 1);
            // Equipment slots hold item ids, while the entries above hold integer stats.
            request.user.Add("helmet", "H1");
            request.user.Add("armor", "A1");
            request.user.Add("boots", "B1");
            request.user.Add("weapon", "W1");

            // Adds 40 item entries, H0 to W9, each with a random count from 0 to 9, because the
            // integer overload of Random.Range excludes the upper bound.
            for(int i = 0; i < 10; ++i)
            {
                request.items.Add("H" + i, UnityEngine.Random.Range(0, 10));
                request.items.Add("A" + i, UnityEngine.Random.Range(0, 10));
                request.items.Add("B" + i, UnityEngine.Random.Range(0, 10));
                request.items.Add("W" + i, UnityEngine.Random.Range(0, 10));
            }


            request.general.Add("quest_5m", 5);
            request.general.Add("quest_5m_goal", 5);
            request.general.Add("quest_5m_progress", 1);
            // Duration and time entries are added as double literals (0d) rather than ints, so
            // they go into the request as doubles.
            request.general.Add("quest_5m_duration", 0d);
            request.general.Add("quest_2h", 2);
            request.general.Add("quest_2h_goal", 2);
            request.general.Add("quest_2h_progress", 2);
            request.general.Add("quest_2h_duration", 0d);
            request.general.Add("quest_12h", 12);
            request.general.Add("quest_12h_goal", 12);
            request.general.Add("quest_12h_progress", 3);
            request.general.Add("quest_12h_duration", 0d);
            request.general.Add("arrive_quest", 0);
            request.general.Add("free_gold_time", 0d);
            request.general.Add("free_gold_cnt", 5);
            request.general.Add("purchase_cnt", 7);

            request.achievement.Add("kill_goblin_cnt", 1);
            request.achievement.Add("kill_prog_cnt", 2);
            request.achievement.Add("kill_skeleton_cnt", 3);
            request.achievement.Add("enter_boss_cnt", 4);
            request.achievement.Add("kill_minotaurs_cnt", 5);
            request.achievement.Add("get_str_cnt", 6);
            request.achievement.Add("get_cri_cnt", 7);
            request.achievement.Add("get_hp_cnt", 8);
            request.achievement.Add("get_exp_cnt", 9);
            request.achievement.Add("get_luck_cnt", 10);
            request.achievement.Add("get_small_box_free_cnt", 14);
            request.achievement.Add("get_small_box_ads_cnt", 15);
            request.achievement.Add("reset_stats_cnt", 16);
            request.achievement.Add("fatality_cnt", 17);
            request.achievement.Add("haymaker_cnt", 18);
            request.achievement.Add("backattack_cnt", 19);
            request.achievement.Add("attack_cnt", 20);
            request.achievement.Add("drop_cnt", 21);
            request.achievement.Add("die_goblin_cnt", 22);
            request.achievement.Add("die_prog_cnt", 23);
            request.achievement.Add("die_skeleton_cnt", 24);
            request.achievement.Add("jump_cnt", 25);
            request.achievement.Add("gold_accrue", 26);
            request.achievement.Add("die_minotaurs", 27);
            request.achievement.Add("die_minotaurs_drop", 28);
            request.achievement.Add("get_boss_atk_cnt", 29);
            request.achievement.Add("buy_big_box_cnt", 30);
            request.achievement.Add("get_small_box_dungeon_cnt", 11);
            request.achievement.Add("get_big_box_dungeon_cnt", 12);
            request.achievement.Add("get_high_box_dungeon_cnt", 13);
            request.achievement.Add("die_dungeon_drop_cnt", 31);
            request.achievement.Add("die_dungeon_without_boss_cnt", 32);
            request.achievement.Add("die_dungeon_boss_cnt", 33);
            request.achievement.Add("kill_dungeon_boss_cnt", 34);

            WebProtocolManager.ResponseDelegate responseDelegate = delegate (Response res)
            {
                ToClient.SaveV2 response = res as ToClient.SaveV2;

                // On success, each non-empty armor or weapon link starts its own download
                // coroutine; the two downloads run side by side.
                if (0 == response.code)
                {
                    if (response.armor_link != string.Empty)
                    {
                        StartCoroutine(DownloadXml(response.armor_link));
                    }
                    if (response.weapon_link != string.Empty)
                    {
                        StartCoroutine(DownloadXml(response.weapon_link));
                    }
                }
                else
                {
                }
            };

            webManager.SendRequest(_hostname, request, responseDelegate);
        }

        this.NextLine();
        if (this.Button("purchase"))
        {
            WebProtocolManager webManager = WebProtocolManager.Instance();

            // Sends placeholder strings for the product id, receipt and signature fields.
            ToServer.Purchase request = new ToServer.Purchase();
            request.product_id = "product_id";
            request.receipt = "receipt";
            request.signed_data = "signed_data";
            request.signature = "signature";

            WebProtocolManager.ResponseDelegate responseDelegate = delegate (Response res)
            {
                ToClient.Purchase response = res as ToClient.Purchase;

                if (0 == response.code)
                {

                }
                else
                {
                }
            };

            webManager.SendRequest(_hostname, request, responseDelegate);
        }

        this.NextLine();
        if (this.Button("awake timeattack"))
        {
            WebProtocolManager webManager = WebProtocolManager.Instance();

            ToServer.AwakeTimeattack request = new ToServer.AwakeTimeattack();

            WebProtocolManager.ResponseDelegate responseDelegate = delegate (Response res)
            {
                ToClient.AwakeTimeattack response = res as ToClient.AwakeTimeattack;

                if (0 == response.code)
                {

                }
                else
                {
                }
            };

            webManager.SendRequest(_hostname, request, responseDelegate);
        }

        // No NextLine precedes this button, so it is drawn next to "awake timeattack" in the same
        // row.
        if (this.Button("add rank v2"))
        {
            WebProtocolManager webManager = WebProtocolManager.Instance();

            // Submits one time-attack result with a fractional score and duration plus counts of
            // normal, critical and haymaker hits.
            ToServer.AddTimeattackRankV2 request = new ToServer.AddTimeattackRankV2();
            request.score = 1f;
            request.duration = 1.5f;
            request.normal = 1;
            request.critical = 2;
            request.haymaker = 3;

            WebProtocolManager.ResponseDelegate responseDelegate = delegate (Response res)
            {
                ToClient.AddTimeattackRank response = res as ToClient.AddTimeattackRank;

                if (0 == response.code)
                {

                }
                else
                {
                }
            };

            webManager.SendRequest(_hostname, request, responseDelegate);
        }

        // Also drawn on the same row, as the third button.
        if (this.Button("get rank"))
        {
            WebProtocolManager webManager = WebProtocolManager.Instance();

            ToServer.GetTimeattackRank request = new ToServer.GetTimeattackRank();
            // Asks for a window of the ranking that begins at index 0 with a length of 5; the
            // callback logs the caller's rank, each returned entry and the total ranking size.
            request.begin = 0;
            request.length = 5;

            WebProtocolManager.ResponseDelegate responseDelegate = delegate (Response res)
            {
                ToClient.GetTimeattackRank response = res as ToClient.GetTimeattackRank;

                if (0 == response.code)
                {
                    UnityEngine.Debug.Log(response.myRank);
                    // Iterates over whatever number of entries the response actually holds, not
                    // over the requested length.
                    for (int i = 0; i < response.ranks.Count; ++i)
                    {
                        UnityEngine.Debug.Log(response.ranks[i].rank + " " + response.ranks[i].nickname + " " + response.ranks[i].score);
                    }

                    UnityEngine.Debug.Log(response.rankSize);
                }
                else
                {
                }
            };

            webManager.SendRequest(_hostname, request, responseDelegate);
        }

        this.NextLine();
        if (this.Button("purchase"))
        {
            WebProtocolManager webManager = WebProtocolManager.Instance();

            ToServer.Purchase request = new ToServer.Purchase();
            request.product_id = "product_id";
            request.receipt = "receipt";
            request.signed_data = "signed_data";
            request.signature = "signature";

            WebProtocolManager.ResponseDelegate responseDelegate = delegate (Response res)
            {
                ToClient.Purchase response = res as ToClient.Purchase;

                if (0 == response.code)
                {

                }
                else
                {
                }
            };

            webManager.SendRequest(_hostname, request, responseDelegate);
        }

        this.NextLine();
        if (this.Button("get mail"))
        {
            WebProtocolManager webManager = WebProtocolManager.Instance();

            ToServer.GetMail request = new ToServer.GetMail();

            WebProtocolManager.ResponseDelegate responseDelegate = delegate (Response res)
            {
                ToClient.GetMail response = res as ToClient.GetMail;

                if (0 == response.code)
                {
                    // The time-attack mail part may be absent, so its fields are logged only when
                    // it is present.
                    if (response.timeattack != null)
                    {
                        UnityEngine.Debug.Log(response.timeattack.post_type + " " + response.timeattack.post_idx + " " + + response.timeattack.season_idx + " " + response.timeattack.tier);
                    }
                }
                else
                {
                }
            };

            webManager.SendRequest(_hostname, request, responseDelegate);
        }

        if (this.Button("accept mail"))
        {
            WebProtocolManager webManager = WebProtocolManager.Instance();

            ToServer.AcceptMail request = new ToServer.AcceptMail();
            // Identifies the mail to accept by its type and index, matching the post_type and
            // post_idx fields that get mail logs.
            request.post_type = 1;
            request.post_idx = 10;

            WebProtocolManager.ResponseDelegate responseDelegate = delegate (Response res)
            {
                ToClient.AcceptMail response = res as ToClient.AcceptMail;

                if (0 == response.code)
                {

                }
                else
                {
                }
            };

            webManager.SendRequest(_hostname, request, responseDelegate);
        }

        this.ResetButtons();
    }


    /// <summary>
    /// Coroutine that fetches a URL and logs the body. It waits one frame per loop pass and stops
    /// when the download finishes, reports an error, or about ten seconds of frame time have
    /// passed.
    /// </summary>
    private IEnumerator DownloadXml(string url)
    {
        WWW www = new WWW(url);

        float time = 0.0f;
        float timeout = 10.0f;

        float progress = 0.0f;

        // The timeout is measured by summing Time.deltaTime, so it counts game time between frames
        // rather than wall-clock time.
        while (false == www.isDone && www.error == null
                && time < timeout)
        {
            time += Time.deltaTime;
            progress = www.progress * 100.0f;

            // Yielding 0 resumes the coroutine on the next frame.
            yield return 0;
        }

        // The text is logged only if the download completed without error; after a timeout or
        // error the coroutine ends silently.
        if (www.isDone && www.error == null)
        {
            UnityEngine.Debug.Log(www.text);
        }
    }

    /// <summary>
    /// Same download loop as the overload above, but hands the result to the callback instead of
    /// logging it. The callback runs exactly once: with the body on success, or with null after an
    /// error or timeout, so callers must handle null.
    /// </summary>
    private IEnumerator DownloadXml(string url, OnDownloadXMLCallback callback)
    {
        WWW www = new WWW(url);

        float time = 0.0f;
        float timeout = 10.0f;

        float progress = 0.0f;

        while (false == www.isDone && www.error == null
                && time < timeout)
        {
            time += Time.deltaTime;
            progress = www.progress * 100.0f;

            yield return 0;
        }

        if (www.isDone && www.error == null)
        {
            callback(www.text);
        }
        else
        {
            callback(null);
        }
    }

}
