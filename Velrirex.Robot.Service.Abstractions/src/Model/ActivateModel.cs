/*
 * Carries activation data for the robot and keeps the SID only in Base64 form in Id, so JSON
 * carries Id while Sid is decoded on demand. SetSid encodes a SID as UTF-8 and then Base64, so
 * "S-1" becomes "Uy0x", and Sid reverses that. The enums are written to JSON as their names.
 */
using System;
using Velrirex.Robot.Common;
using Velrirex.Robot.Common.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Velrirex.Robot.Service.Abstractions.Model
{
    public class ActivateModel
    {
        [JsonIgnore]
        public string Sid
        {
            get
            {
                // A null or blank Id gives a null Sid instead of a decode error, but a non-Base64
                // Id still throws FormatException.
                if (string.IsNullOrWhiteSpace(Id) == false)
                {
                    return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(Id));
                }
                else
                {
                    return null;
                }
            }
        }
        public string Id { get; set; }
        public string License { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public ActivateType ActivateType { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public Sku Sku { get; set; }

        public void SetSid(string sid)
        {
            Id = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(sid));
        }

        public ActivateModel(string sid, string license, ActivateType type, Sku sku)
        {
            // A blank sid leaves Id null, so Sid later reads as null.
            if (string.IsNullOrWhiteSpace(sid)==false)
            {
                SetSid(sid);
            }
            License = license;
            ActivateType = type;
            Sku = sku;
        }

        public ActivateModel()
        {
            
        }

        public ActivateModel(ActivateModel model)
        {
            // Id is copied already encoded, so it is not encoded a second time.
            Id = model.Id;
            License = model.License;
            ActivateType = model.ActivateType;
            Sku = model.Sku;
        }
    }
}
