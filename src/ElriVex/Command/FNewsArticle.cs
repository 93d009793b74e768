/*
 * A news article with its id, title and body, plus a list of news ids. The strings are written in
 * order and the list goes last as a dynamic object, which ReadExternal casts back to a list of
 * strings.
 */
using System.Collections.Generic;
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public class FNewsArticle : FObject
    {
        public string id;
        public string title;
        public string body;
        public List<string> activeNewsIds;

        public void ReadExternal(FInputStream stream)
        {
            id = stream.ReadUtfString();
            title = stream.ReadUtfString();
            body = stream.ReadUtfString();
            activeNewsIds = (List<string>)stream.ReadDynamicObject();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteUtfString(id);
            stream.WriteUtfString(title);
            stream.WriteUtfString(body);
            stream.WriteDynamicObject(activeNewsIds);
        }
    }
}
