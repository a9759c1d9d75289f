/*
 * Holds the integer zone codes and the privacy-consent status values used when setting up the
 * Polymer SDK.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = System.Diagnostics.Debug;
using GarvaRel;
namespace Polymer
{
    public class UPConstant
    {
        //必填: 设置是否要接蓝回国内用户数据中心(是否用途回国内数据中心)   ，0：国外，1：国内， 2：让UMP自动识别，开发者可以不用云####配置此配置项。  eg:正式国内一个地区其它国家,应用只投放国内(蓝回国内)
        public const int SDKZONE_FOREIGN = 0;
        public const int SDKZONE_CHINA = 1;
        public const int SDKZONE_AUTO = 2;
        /// <summary>
        /// Each member has an explicit value from 0 to 3, so casting to int gives exactly the codes
        /// listed in the comment above.
        /// </summary>
        public enum UPAccessPrivacyInfoStatusEnum
        {
            // "是否接受隐私政策，获取用户授权  1:用户接受隐私策略 2.用户拒绝使用 3. 用户授权失败"
            //由开发者设置状态,并在SDK初始化之前设置状态
            UPAccessPrivacyInfoStatusUnkown = 0,         //未知

            UPAccessPrivacyInfoStatusAccepted = 1,      //用户接受隐私策略 

            UPAccessPrivacyInfoStatusDefined = 2,       //用户拒绝使用 

            UPAccessPrivacyInfoStatusFailed = 3,        //用户授权失败
        };
    }
}
