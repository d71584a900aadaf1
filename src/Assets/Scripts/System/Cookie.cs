/*
 * Lazily created singleton that keeps one session cookie. SetCookie keeps only the part before the
 * first ';' ("sid=abc; Path=/" gives "sid=abc") and ignores null or empty input. GetCookie returns
 * it as a one-entry header dictionary, or null until a cookie is set.
 */
using System.Collections.Generic;

// 서버 세션 쿠키 보관 (authorized 응답의 Set-Cookie를 이후 요청에 돌려보냄)
public class Cookie
{
    private static Cookie _sharedInstance;
    private string _cookie;

    public static Cookie GetSharedInstance()
    {
        if (_sharedInstance == null)
        {
            _sharedInstance = new Cookie();
        }

        return _sharedInstance;
    }

    public void SetCookie(string setCookieHeader)
    {
        if (string.IsNullOrEmpty(setCookieHeader))
        {
            return;
        }

        _cookie = setCookieHeader.Split(';')[0];
    }

    public Dictionary<string, string> GetCookie()
    {
        if (_cookie == null)
        {
            return null;
        }

        Dictionary<string, string> header = new Dictionary<string, string>();
        header.Add("Cookie", _cookie);
        return header;
    }
}
