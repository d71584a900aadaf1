/*
 * Defines the messages of the web API. Every Request subclass under ToServer builds its payload as
 * a Hashtable and uses GetResponseInstance to name the ToClient Response subclass that reads the
 * reply. A Response takes the raw WWW reply in ProcessWWW, whose base version copies any
 * SET-COOKIE header into the shared Cookie instance. Subclasses that carry data override
 * ProcessResponse to read fields from a JSON string with SimpleJSON. A request whose required
 * field is null or empty returns null instead of a payload. GetResponseInstance creates a new
 * object on every call, so parsed values live on that one instance.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace WebProtocol
{
    // 서버 요청: 클래스 이름이 api 이름 (XXV2 -> xx, api_version 2)
    public abstract class Request
    {
        /// <summary>
        /// Defaults to 1. Only the constructors of AuthorizedV2, SaveV2 and AddTimeattackRankV2
        /// raise it to 2.
        /// </summary>
        public int api_version = 1;

        /// <summary>
        /// Implementations here return a new Hashtable of their public fields. A request with no
        /// fields returns an empty table. AuthorizedV2 and Purchase return null when a required
        /// string is null or empty.
        /// </summary>
        public abstract Hashtable GetRequestData();
        /// <summary>
        /// Response class names do not always follow request names. AuthorizedV2 pairs with
        /// ToClient.Authorized and AddTimeattackRankV2 with ToClient.AddTimeattackRank, but SaveV2
        /// pairs with ToClient.SaveV2.
        /// </summary>
        public abstract Response GetResponseInstance();

        public override string ToString()
        {
            // Type.Name of a nested class leaves out the enclosing class, so this gives "SaveV2",
            // not "ToServer.SaveV2".
            return GetType().Name;
        }
    }

    // 서버 응답: data 는 ProcessResponse 로 JSON 문자열이 전달됨
    public class Response
    {
        public int code;
        public string message;

        /// <summary>
        /// Nothing in this file overrides this, so every response here keeps the cookie handling.
        /// An override should call the base method to keep it.
        /// </summary>
        public virtual void ProcessWWW(WWW www)
        {
            string setCookie;
            if (www.responseHeaders.TryGetValue("SET-COOKIE", out setCookie))
            {
                Cookie.GetSharedInstance().SetCookie(setCookie);
            }
        }

        /// <summary>
        /// The base does nothing, so response types that do not override it (Test, Purchase,
        /// AwakeTimeattack, AddTimeattackRank, AcceptMail) ignore the body.
        /// </summary>
        public virtual void ProcessResponse(string json)
        {
        }

        public override string ToString()
        {
            // For example, an Authorized response with code 0 prints "Authorized code=0".
            return GetType().Name + " code=" + code;
        }
    }

    public class ToServer
    {
        public class Test : Request
        {
            public override Hashtable GetRequestData() { return new Hashtable(); }
            public override Response GetResponseInstance() { return new ToClient.Test(); }
        }

        public class AuthorizedV2 : Request
        {
            public string extern_id;

            public AuthorizedV2() { api_version = 2; }

            public override Hashtable GetRequestData()
            {
                // No payload is built for a null or empty extern_id.
                if (string.IsNullOrEmpty(extern_id))
                {
                    return null;
                }

                Hashtable data = new Hashtable();
                data.Add("extern_id", extern_id);
                return data;
            }

            public override Response GetResponseInstance() { return new ToClient.Authorized(); }
        }

        public class SaveV2 : Request
        {
            /// <summary>
            /// Each dictionary starts empty, so an unfilled save still sends five empty maps. The
            /// Hashtable holds references to these same dictionaries, so changes made after
            /// GetRequestData are still seen through the returned table.
            /// </summary>
            public Dictionary<string, string> checksum = new Dictionary<string, string>();
            public Dictionary<string, object> user = new Dictionary<string, object>();
            public Dictionary<string, object> items = new Dictionary<string, object>();
            public Dictionary<string, object> general = new Dictionary<string, object>();
            public Dictionary<string, object> achievement = new Dictionary<string, object>();

            public SaveV2() { api_version = 2; }

            public override Hashtable GetRequestData()
            {
                Hashtable data = new Hashtable();
                data.Add("checksum", checksum);
                data.Add("user", user);
                data.Add("items", items);
                data.Add("general", general);
                data.Add("achievement", achievement);
                return data;
            }

            public override Response GetResponseInstance() { return new ToClient.SaveV2(); }
        }

        public class Purchase : Request
        {
            public string product_id;
            public string receipt;
            public string signed_data;
            public string signature;

            public override Hashtable GetRequestData()
            {
                // Only product_id and receipt are required. A null signed_data or signature is
                // still added, with a null value.
                if (string.IsNullOrEmpty(product_id) || string.IsNullOrEmpty(receipt))
                {
                    return null;
                }

                Hashtable data = new Hashtable();
                data.Add("product_id", product_id);
                data.Add("receipt", receipt);
                data.Add("signed_data", signed_data);
                data.Add("signature", signature);
                return data;
            }

            public override Response GetResponseInstance() { return new ToClient.Purchase(); }
        }

        public class AwakeTimeattack : Request
        {
            public override Hashtable GetRequestData() { return new Hashtable(); }
            public override Response GetResponseInstance() { return new ToClient.AwakeTimeattack(); }
        }

        public class AddTimeattackRankV2 : Request
        {
            public float score;
            public float duration;
            public int normal;
            public int critical;
            public int haymaker;

            public AddTimeattackRankV2() { api_version = 2; }

            public override Hashtable GetRequestData()
            {
                Hashtable data = new Hashtable();
                // Floats and ints are boxed into the Hashtable with their own types, under the
                // same key names the fields use.
                data.Add("score", score);
                data.Add("duration", duration);
                data.Add("normal", normal);
                data.Add("critical", critical);
                data.Add("haymaker", haymaker);
                return data;
            }

            public override Response GetResponseInstance() { return new ToClient.AddTimeattackRank(); }
        }

        public class GetTimeattackRank : Request
        {
            public int begin;
            public int length;

            public override Hashtable GetRequestData()
            {
                // begin and length go out as set, with no range check, so an unset request asks
                // for begin 0 and length 0.
                Hashtable data = new Hashtable();
                data.Add("begin", begin);
                data.Add("length", length);
                return data;
            }

            public override Response GetResponseInstance() { return new ToClient.GetTimeattackRank(); }
        }

        public class GetMail : Request
        {
            public override Hashtable GetRequestData() { return new Hashtable(); }
            public override Response GetResponseInstance() { return new ToClient.GetMail(); }
        }

        public class AcceptMail : Request
        {
            /// <summary>
            /// These have the same names as the fields of ToClient.GetMail.TimeattackMail.
            /// </summary>
            public int post_type;
            public int post_idx;

            public override Hashtable GetRequestData()
            {
                Hashtable data = new Hashtable();
                data.Add("post_type", post_type);
                data.Add("post_idx", post_idx);
                return data;
            }

            public override Response GetResponseInstance() { return new ToClient.AcceptMail(); }
        }
    }

    public class ToClient
    {
        public class Test : Response { }

        public class Authorized : Response
        {
            public string share_key;

            public override void ProcessResponse(string json)
            {
                // share_key is read straight from the top-level object. Unlike SaveV2 below, there
                // is no test for a missing key.
                share_key = JSON.Parse(json)["share_key"].Value;
            }
        }

        public class SaveV2 : Response
        {
            public string armor_link = string.Empty;
            public string weapon_link = string.Empty;

            public override void ProcessResponse(string json)
            {
                JSONNode node = JSON.Parse(json);
                // A missing key falls back to string.Empty, the same as the field defaults, so
                // neither link is null after parsing.
                armor_link = node["armor_link"] != null ? node["armor_link"].Value : string.Empty;
                weapon_link = node["weapon_link"] != null ? node["weapon_link"].Value : string.Empty;
            }
        }

        public class Purchase : Response { }

        public class AwakeTimeattack : Response { }

        public class AddTimeattackRank : Response { }

        public class GetTimeattackRank : Response
        {
            public class Rank
            {
                public int rank;
                public string nickname;
                public float score;
            }

            public int myRank;
            public long rankSize;
            public List<Rank> ranks = new List<Rank>();

            /// <summary>
            /// Example:
            /// {"my_rank":3,"rank_size":120,"ranks":[{"rank":1,"nickname":"a","score":12.5}]} gives
            /// myRank 3, rankSize 120 and one Rank with score 12.5.
            /// </summary>
            public override void ProcessResponse(string json)
            {
                JSONNode node = JSON.Parse(json);
                myRank = node["my_rank"].AsInt;
                rankSize = node["rank_size"].AsLong;
                // Each element of the "ranks" array is appended in order. ranks is never cleared
                // here, so a second call on the same instance would add to the earlier entries.
                foreach (JSONNode item in node["ranks"].Children)
                {
                    Rank rank = new Rank();
                    rank.rank = item["rank"].AsInt;
                    rank.nickname = item["nickname"].Value;
                    rank.score = item["score"].AsFloat;
                    ranks.Add(rank);
                }
            }
        }

        public class GetMail : Response
        {
            public class TimeattackMail
            {
                public int post_type;
                public int post_idx;
                public int season_idx;
                public int tier;
            }

            /// <summary>
            /// Stays null when the reply has no "timeattack" object, so readers must test it for
            /// null.
            /// </summary>
            public TimeattackMail timeattack;

            public override void ProcessResponse(string json)
            {
                JSONNode mail = JSON.Parse(json)["timeattack"];
                // When the key is absent, the method returns before timeattack is created.
                if (mail == null)
                {
                    return;
                }

                timeattack = new TimeattackMail();
                timeattack.post_type = mail["post_type"].AsInt;
                timeattack.post_idx = mail["post_idx"].AsInt;
                timeattack.season_idx = mail["season_idx"].AsInt;
                timeattack.tier = mail["tier"].AsInt;
            }
        }

        public class AcceptMail : Response { }
    }
}
