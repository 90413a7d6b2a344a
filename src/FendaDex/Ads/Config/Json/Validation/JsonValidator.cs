/*
 * Implements IJsonValidator; Validate accepts a JSON string and returns null for every input,
 * reporting no messages.
 */
using System.Collections.Generic;
using FendaDex;

namespace FendaDex.Ads.Config.Json.Validation
{
    public class JsonValidator : IJsonValidator
    {
        
        public JsonValidator()
        {

        }
        public IEnumerable<string> Validate(string json)
        {
      
            return null;
        }

      
    }
}
