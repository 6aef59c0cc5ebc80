/*
 * Base contract that every SDK result shares: the error, the parsed dictionary, the raw text and
 * the cancel flag. It also defines the generic callback, limited to IResult types.
 */
using System.Collections.Generic;

namespace Facebook.Unity {
    public interface IResult {
        string Error {
            get;
        }
        IDictionary<string, object> ResultDictionary {
            get;
        }
        string RawResult {
            get;
        }
        bool Cancelled {
            get;
        }
    }

    public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
