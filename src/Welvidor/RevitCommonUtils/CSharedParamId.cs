/*
 * Numbers BelviLix's shared parameters, but the number does not find a parameter. CParamDefs.name
 * uses the member's name as the parameter name, so renaming a member changes which parameter is
 * looked up.
 */
namespace Welvidor.RevitCommonUtils
{
    /// <summary>
    /// BelviLix's shared parameters. A parameter is found on an element by the name CParamDefs
    /// gives its id.
    /// </summary>
    public enum CSharedParamId
    {
        /// <summary>
        /// Members without a value count up from here. For example, PROJECT_MARKET_AREA is 101 and
        /// sharedparam_vav_zone is 133.
        /// </summary>
        PROJECT_BELVILIX_INSTALLATION_VERSION = 100,
        PROJECT_MARKET_AREA,
        PROJECT_DATASET,
        ManufacturerParamId,
        ProductURLParamId,
        ProductURLMeasurementParamId,
        ProductInformationURLParamId,
        ProductInformationURLMeasurementParamId,
        ParamInstToolCode,
        ParamSystemTypesCode,
        kGenericDistributionBoxWidthP,
        kGenericDistributionBoxHeightP,
        kGenericDistributionBoxLengthP,
        CablePacketParamId,
        ConnectionNodeLinkParamId,
        maAdditionToSystemType,
        maGlobalClassificationCode,
        maLocalClassificationCode,
        maSystemCategory,
        maSystemType,
        sharedparam_user_code,
        PartClassId,
        sharedparam_flow,
        sharedparam_velocity,
        sharedparam_pressure_drop,
        sharedparam_setting,
        sharedparam_kv,
        sharedparam_sound_level,
        sharedparam_diversity_factor,
        PROJECT_DOMESTIC_WATER_STANDARD,
        PROJECT_GAS_STANDARD,
        PROJECT_SETTINGS,
        sharedparam_node_number,
        sharedparam_vav_zone,
        /// <summary>
        /// The count restarts here: SchematicLinkParamId is 2471, PROJECT_SCHEMATIC_SETTINGS is
        /// 2472, and the fire hydrant members are 2661 to 2663.
        /// </summary>
        sharedparam_volume = 2470,
        SchematicLinkParamId,
        PROJECT_SCHEMATIC_SETTINGS,
        sharedparam_fire_hydrants_25 = 2661,
        sharedparam_fire_hydrants_45,
        sharedparam_fire_hydrants_70
    }
}
