using System;
using System.Collections.Generic;

namespace Zensaro.Common.Data.Configurations
{
    /// <summary>
    /// Loads and saves QC setting sets, one set per array type, in an XML file.
    /// </summary>
    public interface IQCSettingIO : IConfigurationSupport, IDisposable
    {
        QcSetting GetLatestQCSettingData();

        QcSetting GetLatestQCSettingData(string arraytype);

        List<QcSetting> GetDateOrderedQCSettings(string arraytype);

        List<QcSetting> GetQCSettingData();

        List<QcSetting> GetQCSettingData(string arraytype);

        void SetParameters(QcSetting qcSetting);

        void UpgradeOncoScanQCSettingsFile(string qcSettingsPath, string libPath);
    }
}
