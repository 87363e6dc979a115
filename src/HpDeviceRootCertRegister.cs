/*
 * Holds, in one shared instance reached through Singleton, a list of certificate strings and a map
 * from JWTs that failed validation to a detail text. The private constructor leaves Singleton as
 * the only instance, so all callers see and reset the same state.
 */
using System;
using System.Collections.Generic;

namespace SoldeTra
{
    public class HpDeviceRootCertRegister
    {
        public static HpDeviceRootCertRegister Singleton = new HpDeviceRootCertRegister();

        public bool IsEmpty {
            get { return _certList.Count == 0; }
        }
        private readonly List<string> _certList = new List<string>();
        private readonly Dictionary<string, string> _failedValidateJwtList = new Dictionary<string, string>();

        private HpDeviceRootCertRegister()
        {
            //for singlton
        }

        /// <summary>
        /// AddRange keeps duplicates, so callers clear first to avoid repeats.
        /// </summary>
        public void AddCerts(IEnumerable<string> list)
        {
            _certList.AddRange(list);
        }

        /// <summary>
        /// Lazy iterator over the live list: calling AddCerts or ClearCerts during enumeration
        /// makes the enumeration throw.
        /// </summary>
        public IEnumerable<string> GetCertificates()
        {
            foreach (var cert in _certList){
                yield return cert;
            }
        }

        public void ClearCerts()
        {
            _certList.Clear();
        }

        /// <summary>
        /// Null or empty tokens are ignored, and the first detail stored for a token is kept.
        /// </summary>
        public void AddFailedValidateJwt(string jwt, string detail)
        {
            if (!string.IsNullOrEmpty(jwt) && (!_failedValidateJwtList.ContainsKey(jwt)))
            {
                _failedValidateJwtList.Add(jwt, detail);
            }
        }

        public void ClearFailedValidateJwtList()
        {
            _failedValidateJwtList.Clear();
        }

        /// <summary>
        /// setData receives the stored detail only on a hit.
        /// </summary>
        public bool IsFailedValidateJwt(string jwt, Action<string> setData = null)
        {
            if (!string.IsNullOrEmpty(jwt) && _failedValidateJwtList.ContainsKey(jwt))
            {
                setData?.Invoke(_failedValidateJwtList[jwt]);
                return true;
            }
            return false;
        }
    }
}
