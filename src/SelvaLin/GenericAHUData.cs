namespace SelvaLin
{
    /// <summary>
    /// A generic air handling unit: name, size (mm), classification, its four air streams' connections
    /// and its common parts. A placed unit keeps it in its GAHU data parameter.
    /// </summary>
    public class GenericAHUData
    {
        public string UnitName { get; set; } = "";

        public string Description { get; set; } = "";

        public int Length { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public FlowUnitEnum FlowUnit { get; set; }

        public string ClassificationGuid { get; set; } = "";

        public int PartClassId { get; set; }

        public bool IfOutdoorAir { get; set; } = true;

        public bool IfSupplyAir { get; set; } = true;

        public bool IfExtractAir { get; set; } = true;

        public bool IfExhaustAir { get; set; } = true;

        public GenericAHUConnectionData OutdoorAirConnection { get; set; } = new GenericAHUConnectionData { Side = AHUSideEnum.Left };

        public GenericAHUConnectionData SupplyAirConnection { get; set; } = new GenericAHUConnectionData { Side = AHUSideEnum.Right };

        public GenericAHUConnectionData ExtractAirConnection { get; set; } = new GenericAHUConnectionData { Side = AHUSideEnum.Right };

        public GenericAHUConnectionData ExhaustAirConnection { get; set; } = new GenericAHUConnectionData { Side = AHUSideEnum.Left };

        public GenericAHUCommonData AHUCommonData { get; set; } = new GenericAHUCommonData();
    }
}
