/*
 * Converts objects to and from JSON text with Json.NET; a failed parse returns null and stores its
 * message in main.info.
 */
using Newtonsoft.Json;
using System;

namespace meraSerwer
{
    public class json
    {
        public T Deserialize<T>(string s) where T: class
        {

            try
            {
                return JsonConvert.DeserializeObject<T>(s);   
            }
            catch (Exception ex)
            {
                main.info = string.Format("JSON DeserializationError: {0}", ex.Message);
                // The class constraint makes default(T) null here.
                return default(T);
            }
        }


        public string JsonSerializerStr<T>(T t)
        {
            return JsonConvert.SerializeObject(t);
        }

    }

}
