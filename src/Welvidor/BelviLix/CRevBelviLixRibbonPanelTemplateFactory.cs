/*
 * Builds the add-in's ribbon panel templates. The constructor creates every template and fills it
 * by chaining add calls, each with a command type, a button label and a tooltip. The result of
 * each chain is kept in a get-only property that nothing else sets, and other code reads these
 * properties to assemble the tabs. Three templates receive no commands, and one command type is
 * registered on two panels.
 */
namespace Welvidor.BelviLix
{
    /// <summary>
    /// Makes the template of each BelviLix ribbon panel, listing its commands by discipline. The
    /// general and modelling templates are shared by the ventilation, piping and electrical tabs.
    /// </summary>
    public class CRevBelviLixRibbonPanelTemplateFactory
    {
        /// <summary>
        /// Every template is built eagerly here, and each new factory makes its own template
        /// objects. Every true fourth argument below sits on a panel's first add call, and four
        /// panels have one: Project, Clash, Ventilation System and Piping System.
        /// </summary>
        public CRevBelviLixRibbonPanelTemplateFactory()
        {
            // The Project panel has 13 commands, led by About with the true argument. Options is
            // CExtSettings, which needs no dataset and ignores view checking. Set IFC Type is
            // CExtSetIfcTypeTool, whose edit step stops with a notice when the project has no
            // product types to set.
            commonProjectPanelTemplate = new CRevRibbonPanelTemplate("Project")
                .add(typeof(CExtAboutBelviLix), "About", "Shows the BelviLix version.", true)
                .add(typeof(CExtTagTool), "Tag Tool", "Chooses the tag type that new tags get for each category and part class.")
                .add(typeof(CExtSettings), "Options", "Sets BelviLix's options for you and for the project.")
                .add(typeof(CExtDesignData), "System Types", "Edits the system types of piping and ventilation.")
                .add(typeof(CExtManageDataset), "Manage Dataset", "Chooses the project's dataset.")
                .add(typeof(CExtCheckForUpdates), "Check for Updates", "Tells whether BelviLix needs an update for the project.")
                .add(typeof(CExtProjectCleanUp), "Project Clean-Up", "Generalizes the project's product families and may leave it one new revision.")
                .add(typeof(CExtProjectWizard), "Project Wizard", "Edits the project's scope boxes, levels, grids and spaces, or copies them from a linked model.")
                .add(typeof(CExtSynchParameters), "Synch Parameters", "Copies the shared parameters' values of linked models' elements to the host's matching elements.")
                .add(typeof(CExtShowCloudProperties), "Cloud Properties", "Shows the cloud properties of the selected product.")
                .add(typeof(CExtModifyDataset), "Modify Dataset", "Applies the project's dataset again: the bill of materials' and the legend's columns.")
                .add(typeof(CExtSetIfcTypeTool), "Set IFC Type", "Sets the IFC type that each product type of the project is exported as.")
                .add(typeof(CExtLegendTool), "Legend Tool", "Draws the legend of the types shown in the active view into drafting views.");
            // Create is made with its title only; no add call fills it.
            commonCreatePanelTemplate = new CRevRibbonPanelTemplate("Create");
            // The Clash panel puts the clash check and its report first, then three clearance
            // analysis commands for grids, regions and their settings; Clash Tool carries the true
            // argument.
            clashPanelTemplate = new CRevRibbonPanelTemplate("Clash")
                .add(typeof(CExtClashTool), "Clash Tool", "Checks the selected elements, or those in the view, for clashes and selects those that clash.", true)
                .add(typeof(CExtClashReport), "Clash Report", "Lists the clashes of the last clash check.")
                .add(typeof(CExtClearanceAnalysisForGrids), "Clearance for Grids", "Colours a grid over the plan by its clear height.")
                .add(typeof(CExtClearanceAnalysisForRegions), "Clearance for Regions", "Writes the clear height of rooms, spaces and regions and lists what stands lower than needed.")
                .add(typeof(CExtClearanceAnalysisSettings), "Clearance Settings", "Sets the clearance analysis's grid, heights and colours.");
            // Export and Import has seven commands: the bill of materials and its batch export,
            // IFC batch export, the batch manager, the DIALux export and import pair, and the MCS
            // converter. None of them passes the fourth argument.
            commonExportImportPanelTemplate = new CRevRibbonPanelTemplate("Export and Import")
                .add(typeof(CExtBillOfMaterial), "Bill of Materials", "Writes the bill of materials of the project's pipes and pipe fittings beside the project.")
                .add(typeof(CExtBillOfMaterialBatchExport), "BOM Batch Export", "Writes the bill of materials of each model of the batch configuration.")
                .add(typeof(CExtIfcBatchExport), "IFC Batch Export", "Exports each model of the batch configuration to IFC.")
                .add(typeof(CExtBatchManager), "Batch Manager", "Runs the batch configuration's commands on each of its models.")
                .add(typeof(CExtDialuxExport), "DIALux Export", "Writes the rooms and their luminaires to a DIALux file beside the project.")
                .add(typeof(CExtDialuxImport), "DIALux Import", "Places the luminaires of the DIALux file beside the project.")
                .add(typeof(CExtMcsConverter), "MCS Converter", "Makes the segments of the MCS file beside the project into ducts, pipes, cable trays and conduits.");
            // Tools has 11 commands. CExt3DSectionBox is registered here and again on the
            // contextual panel, with the same label and tooltip. The last two types come from the
            // NorroVan namespace.
            commonToolsPanelTemplate = new CRevRibbonPanelTemplate("Tools")
                .add(typeof(CExt3DSectionBox), "3D Section Box", "Sets a 3D view's section box around the selected elements.")
                .add(typeof(CExtSelectionArea), "Selection Area", "Defines, edits and saves selection areas.")
                .add(typeof(CExtGenericSelectionFilter), "Selection Filter", "Keeps selected the groups of the selection that you tick.")
                .add(typeof(CExtLodSelection), "LOD Selection", "Gives the views you tick a level of detail.")
                .add(typeof(CExtChangeSegmentOffset), "Change Segment Offset", "Moves a horizontal segment and the network joined to it up or down.")
                .add(typeof(CExtCreateAndUpdateDeviceGroups), "Create and Update Device Groups", "Groups the selected devices or symbols, or updates their group.")
                .add(typeof(CExtManageDeviceGroups), "Device Groups", "Selects the members of device groups or ungroups them.")
                .add(typeof(CExtManageSymbolGroups), "Symbol Groups", "Selects the members of symbol groups or ungroups them.")
                .add(typeof(CExtManageUserSymbol), "User Symbols", "Adds and removes the dataset's user symbols.")
                .add(typeof(NorroVan.ViewManagerCommand), "View Manager", "Lists the sections, drafting views and 3D views to rename, duplicate, create, delete and set.")
                .add(typeof(NorroVan.SelectedView), "Selected View", "Lists the project's views to choose one from.");

            // General, like Create and Schematic Electrical, is made with its title only.
            generalPanelTemplate = new CRevRibbonPanelTemplate("General");
            // Modelling and Coordination has nine commands: segment adjustment, branch copy and
            // erase, the four crossing tools, then two support commands. Support Stress Check is
            // CExtSHStressCalculate, which demands no dataset.
            modellingCoordinationTemplate = new CRevRibbonPanelTemplate("Modelling and Coordination")
                .add(typeof(CExtSegmentAdjustment), "Segment Adjustment", "Aligns picked segments to a reference segment and spaces them beside it.")
                .add(typeof(CExtCopyBranch), "Copy Branch", "Copies the branch you pick near its start to the point you pick.")
                .add(typeof(CExtEraseBranch), "Erase Branch", "Deletes the branch you pick near its start.")
                .add(typeof(CExtHorizontalCrossing), "Horizontal Crossing", "Takes the segment you pick sideways around the segment you pick next.")
                .add(typeof(CExtMultiHorizontalCrossing), "Multi Horizontal Crossing", "Takes the segments you pick sideways around the segment you pick next.")
                .add(typeof(CExtMultiVerticalCrossing), "Multi Vertical Crossing", "Takes the segments you pick up over the segment you pick next.")
                .add(typeof(CExtMultiCrossing), "Multi Crossing", "Takes the segments you pick around the segment you pick next, sideways around a riser, else up.")
                .add(typeof(CExtSHStressCalculate), "Support Stress Check", "Checks the stresses of the selected or picked supports under what they carry.")
                .add(typeof(CExtArraySH), "Array Supports", "Places copies of the support you pick in a row along what it carries.");
            // Ventilation System has five duct calculations, led by Duct Sizing with the panel's
            // only true argument. Every type registered here ends in New.
            ventilationSystemPanelTemplate = new CRevRibbonPanelTemplate("Ventilation System")
                .add(typeof(CExtDuctWorkSizingNew), "Duct Sizing", "Sizes the ducts of the selected network.", true)
                .add(typeof(CExtDuctWorkFlowAnalysisNew), "Flow Analysis", "Sums the terminals' flows through the selected duct network.")
                .add(typeof(CExtDuctWorkPressureDropCalculationNew), "Pressure Drop", "Calculates the pressure drops of the selected duct network.")
                .add(typeof(CExtDuctWorkBalancingNew), "Balancing", "Balances the terminals of the selected duct network.")
                .add(typeof(CExtDuctWorkSoundCalcNew), "Sound", "Calculates the fan's sound level at each element of the selected duct network.");
            // Ventilation Tools has 14 commands. Install names the type in the Install namespace,
            // and the piping and electrical tool panels register their own Install types under the
            // same label. Labels therefore repeat across panels while the command types differ.
            ventilationtPanelTemplate = new CRevRibbonPanelTemplate("Ventilation Tools")
                .add(typeof(CExtComponentSizingVen), "Resize Components", "Gives the selected duct components the size of their ducts.")
                .add(typeof(CExtPartNumbering), "Part Numbering", "Numbers the parts of the selected duct networks, or of all, in their Mark.")
                .add(typeof(CExtErrorsAndWarningsVentilation), "Errors and Warnings", "Lists and selects the ventilation's open ends, ducts in no system and terminals without flow.")
                .add(typeof(CExtGenericAHU), "Generic AHU", "Describes a generic air handling unit, updates placed units' classification and exports its report.")
                .add(typeof(CExtDuctToUnion), "Duct to Union", "Joins the ducts that meet end to end with union fittings.")
                .add(typeof(CExtVAVZones), "VAV Zones", "Gives each VAV unit's air terminals its zone and the unit their flow.")
                .add(typeof(CExtDuctProductionModelUpdaterNew), "Product Model Updater", "Gives the generic ducts and duct fittings a product type of the project.")
                .add(typeof(CExtCreateDuctSeries), "Duct Series", "Makes the duct types of the dataset's duct series.")
                .add(typeof(CExtDuctLineDrawing), "Duct Line Drawing", "Draws duct lines of the chosen type through the points you pick.")
                .add(typeof(Install.CExtVentilationProductInstall), "Install", "Installs a ventilation product like the one you pick at each point you pick.")
                .add(typeof(CExtAddPressureSensor), "Add Pressure Sensor", "Adds a pressure sensor where you pick on a duct.")
                .add(typeof(CExtAddSoundSource), "Add Sound Source", "Adds a sound source where you pick on a duct.")
                .add(typeof(CExtDuctRoutingTool), "Duct Routing", "Routes ducts between two open ends you pick.")
                .add(typeof(CExtDuctConnection), "Duct Connection", "Connects the devices you pick to the duct or duct fitting you pick.");
            // Piping System has ten calculations, led by Pipe Sizing with the true argument.
            // Pressure Drop and Balancing reuse the Ventilation System labels but bind the pipe
            // command types.
            pipingSystemPanelTemplate = new CRevRibbonPanelTemplate("Piping System")
                .add(typeof(CExtPipeWorkSizingNew), "Pipe Sizing", "Sizes the pipes of the selected network.", true)
                .add(typeof(CExtPipeWorkWaterSizingNew), "Water Sizing", "Sizes the selected domestic water network by its simultaneous flows.")
                .add(typeof(CExtGasCalculationNew), "Gas", "Sizes the selected gas network by its simultaneous flows.")
                .add(typeof(CExtpipeWorkPressureDropCalculationNew), "Pressure Drop", "Calculates the pressure drops of the selected pipe network.")
                .add(typeof(CExtPipeWorkBalancingNew), "Balancing", "Balances the terminals of the selected pipe network.")
                .add(typeof(CExtPipeWorkWaterBalancingNew), "Water Balancing", "Balances the selected network and gives each valve its Kv.")
                .add(typeof(CExtDiversityFactors), "Diversity Factors", "Calculates the diversity factors of the selected domestic water network.")
                .add(typeof(CExtGasDiversity), "Gas Diversity", "Calculates the diversity factors of the selected gas network.")
                .add(typeof(CExtHeatingAndCoolingDiversity), "Heating and Cooling Diversity", "Calculates the diversity factors of the selected heating or cooling network.")
                .add(typeof(CExtDrySprinklerCalculation), "Dry Sprinkler", "Calculates the flows, pressure and volume of the selected dry sprinkler network.");
            // Piping Tools is the largest panel, with 20 commands. Resize Components, Part
            // Numbering, Errors and Warnings and Install share labels with Ventilation Tools.
            // Connection Node Link and Manage Connection Node Link share labels with Electrical
            // Tools, each bound to a different type.
            pipingPanelTemplate = new CRevRibbonPanelTemplate("Piping Tools")
                .add(typeof(CExtComponentSizingPiping), "Resize Components", "Gives the selected pipe components the size of their pipes.")
                .add(typeof(CExtConnectionNodePipeLink), "Connection Node Link", "Links two piping connection nodes.")
                .add(typeof(CExtManageConnectionNodePipeLink), "Manage Connection Node Link", "Selects a piping connection node's linked node or removes the link.")
                .add(typeof(CExtPipePartNumbering), "Part Numbering", "Numbers the parts of the selected pipe networks, or of all, in their Mark.")
                .add(typeof(CExtErrorsAndWarningsPiping), "Errors and Warnings", "Lists and selects the piping's open ends, pipes in no system and terminals without flow.")
                .add(typeof(CExtRigidToFlexPipe), "Convert to Flex Pipe", "Replaces the chosen pipes with flex pipes.")
                .add(typeof(CExtAddBendSymbols), "Add Bend Symbols", "Marks the pipe elbows of the floor plan with bend symbols.")
                .add(typeof(CExtRemoveBendSymbols), "Remove Bend Symbols", "Deletes the bend symbols of the floor plan.")
                .add(typeof(CExtBendChanger), "Bend Changer", "Gives the bends you pick the type of the first bend you pick.")
                .add(typeof(CExtFloorHeatInstall), "Floor Heat Install", "Lays a floor heat circuit from the manifold you pick over each area you pick.")
                .add(typeof(CExtAddFireHydrantToDesignAreas), "Add Fire Hydrant to Design Areas", "Counts the fire hydrant you pick in the design areas you pick.")
                .add(typeof(CExtResetNodeNumber), "Reset Node Number", "Clears the node numbers of the chosen networks.")
                .add(typeof(CExtCreatePipeSeries), "Pipe Series", "Makes the pipe types of the dataset's pipe series.")
                .add(typeof(CExtCreateSewerSeries), "Sewer Series", "Makes the pipe types of the dataset's sewer series.")
                .add(typeof(CExtPipeSeriesDataInjection), "Pipe Series Updater", "Gives the pipes sizes their series list.")
                .add(typeof(CExtPipeLineDrawing), "Pipe Line Drawing", "Draws pipe lines of the chosen type through the points you pick.")
                .add(typeof(Install.CExtPipingProductInstall), "Install", "Installs a piping product like the one you pick at each point you pick.")
                .add(typeof(CExtAddCirculationPoint), "Add Circulation Point", "Adds a circulation point like the one you pick at a pipe's open end.")
                .add(typeof(CExtAddPipingConnectionNode), "Add Connection Node", "Adds a connection node with its design data at a pipe's open end.")
                .add(typeof(CExtPipeRoutingTool), "Pipe Routing", "Routes pipes between two open ends you pick.");
            // Electrical Tools has 16 commands. They cover cable packets and their connection
            // lines, conduit hiding, connection node links, tray filling, generic distribution
            // boxes, wire drawing, installing, and tray and conduit routing.
            electricalPanelTemplate = new CRevRibbonPanelTemplate("Electrical Tools")
                .add(typeof(CExtCablePacketRoute), "Cable Packet Route", "Routes a cable packet along the picked cable trays.")
                .add(typeof(CExtCreateCablePacketConnection), "Create Cable Packet Connection", "Connects devices to a cable packet and draws their connection lines.")
                .add(typeof(CExtShowCablePacketConnection), "Show Cable Packet Connection", "Draws a cable packet's connection lines in the active view.")
                .add(typeof(CExtHideCablePacketConnection), "Hide Cable Packet Connection", "Deletes a cable packet's connection lines from every view.")
                .add(typeof(CExtHideConduit), "Hide Conduit", "Hides the conduits in the active view.")
                .add(typeof(CExtUnhideConduit), "Unhide Conduit", "Shows the conduits hidden in the active view.")
                .add(typeof(CExtConnectionNodeLink), "Connection Node Link", "Links two electrical connection nodes.")
                .add(typeof(CExtManageConnectionNodeLink), "Manage Connection Node Link", "Shows the node an electrical connection node is linked to and selects it.")
                .add(typeof(CExtCableTrayFilling), "Cable Tray Filling", "Draws how the cables of the chosen cable packets fill a cable tray's slots.")
                .add(typeof(CExtEditCableTrayFilling), "Edit Cable Tray Filling", "Opens a cable tray filling again and draws it anew.")
                .add(typeof(CExtCreateGenericDistributionBox), "Generic Distribution Box", "Places a distribution box of the sizes, height and classification you give.")
                .add(typeof(CExtUpdateGenericDistributionBox), "Update Generic Distribution Box", "Gives the chosen distribution boxes new sizes, height and classification.")
                .add(typeof(CExtWireLineDrawing), "Wire Line Drawing", "Draws wire lines of the chosen type through the points you pick.")
                .add(typeof(Install.CExtElectricalProductInstall), "Install", "Installs an electrical product like the one you pick at each point you pick.")
                .add(typeof(CExtCableTrayRoutingTool), "Cable Tray Routing", "Routes cable trays between two open ends you pick.")
                .add(typeof(CExtConduitRoutingTool), "Conduit Routing", "Routes conduits between two open ends you pick.");
            // Electrical Calculation holds a single export command.
            electricalCalcPanelTemplate = new CRevRibbonPanelTemplate("Electrical Calculation")
                .add(typeof(CExtEKlimaxExport), "Export to EKlimax", "Exports the electrical equipment and devices to an EKlimax file.");
            // Circuits holds the riser diagram, the ELV system diagram and the panel border arrow.
            circuitPanelTemplate = new CRevRibbonPanelTemplate("Circuits")
                .add(typeof(CExtRiserDiagram), "Riser Diagram", "Draws the riser diagram of the model's panels into the drafting view.")
                .add(typeof(CExtELVSystemDiagram), "ELV System Diagram", "Draws the chosen panels with the devices on their circuits into the drafting view.")
                .add(typeof(CExtPanelBorderArrow), "Panel Border Arrow", "Marks where a connection goes on from one panel to another.");
            // Schematic General holds the parameter mapping and the update that copies the mapped
            // values between symbols and model elements.
            schematicGeneralPanelTemplate = new CRevRibbonPanelTemplate("Schematic General")
                .add(typeof(CExtSchematicSettings), "Schematic Settings", "Maps parameters of model elements to parameters of their schematic symbols.")
                .add(typeof(CExtUpdateSchematicDiagram), "Update Schematic Diagram", "Copies the mapped values between the drafting view's symbols and their model elements.");
            // Schematic Create holds only CExtSchematicCreateAssembly.
            schematicCreatePanelTemplate = new CRevRibbonPanelTemplate("Schematic Create")
                .add(typeof(CExtSchematicCreateAssembly), "Create Assembly", "Makes an assembly of the chosen model elements, or of those the chosen symbols stand for.");
            // Schematic Tools holds Match Properties and Split.
            schematicToolPanelTemplate = new CRevRibbonPanelTemplate("Schematic Tools")
                .add(typeof(CExtSchematicMatchProperties), "Match Properties", "Gives symbols the type and values of another symbol, keeping their links.")
                .add(typeof(CExtSchematicSplit), "Split", "Splits a line of the view where it is picked; both parts keep its values and link.");
            // Schematic Edit holds Move, then Align (CExtSchematicAlign) and Delete Object
            // (CExtSchematicDeleteObject). Delete Object also accepts section and 3D views, while
            // Align does not.
            schematicEditPanelTemplate = new CRevRibbonPanelTemplate("Schematic Edit")
                .add(typeof(CExtSchematicMove), "Move", "Moves symbols; the lines joined to them follow.")
                .add(typeof(CExtSchematicAlign), "Align", "Lines symbols up with another symbol, in its row or column.")
                .add(typeof(CExtSchematicDeleteObject), "Delete Object", "Deletes model elements together with their symbols.");
            // Schematic Links holds Show Link, which is CExtSchematicShowLink, followed by Unlink
            // and Repair Links.
            schematicLinkPanelTemplate = new CRevRibbonPanelTemplate("Schematic Links")
                .add(typeof(CExtSchematicShowLink), "Show Link", "Selects what a symbol or a model element is linked with.")
                .add(typeof(CExtSchematicUnlinker), "Unlink", "Ends the links of symbols or model elements.")
                .add(typeof(CExtSchematicRepairLinks), "Repair Links", "Unlinks the symbols whose model element is gone.");
            // Schematic Electrical gets its title only.
            schematicElectricalPanelTemplate = new CRevRibbonPanelTemplate("Schematic Electrical");
            // Utilities holds three types from the Developer namespace. This class ties the panel
            // to no tab or product right.
            utilityToolsPanelTemplate = new CRevRibbonPanelTemplate("Utilities")
                .add(typeof(Developer.CExtSaveVirtualDb), "Save Virtual Database", "Saves the virtual database of the project's ventilation, piping and electrical elements.")
                .add(typeof(Developer.CExtQmodelExtractor), "Qmodel Extractor", "Saves the project's Q-model, its virtual database.")
                .add(typeof(Developer.CExtInstallGrid), "Install Grid", "Installs the picked elbow at each size and angle in a grid.");
            // The contextual panel is titled with the add-in's name rather than a topic and
            // carries one command.
            contextualPanelTemplate = new CRevRibbonPanelTemplate("BelviLix")
                .add(typeof(CExt3DSectionBox), "3D Section Box", "Sets a 3D view's section box around the selected elements.");
        }

        /// <summary>
        /// Each property is get-only and assigned once in the constructor, so a factory's templates
        /// are fixed after construction and reading one twice returns the same object.
        /// </summary>
        public CRevRibbonPanelTemplate commonProjectPanelTemplate { get; }
        public CRevRibbonPanelTemplate commonCreatePanelTemplate { get; }
        public CRevRibbonPanelTemplate clashPanelTemplate { get; }
        public CRevRibbonPanelTemplate commonExportImportPanelTemplate { get; }
        public CRevRibbonPanelTemplate commonToolsPanelTemplate { get; }
        public CRevRibbonPanelTemplate generalPanelTemplate { get; }
        public CRevRibbonPanelTemplate modellingCoordinationTemplate { get; }
        public CRevRibbonPanelTemplate ventilationSystemPanelTemplate { get; }
        /// <summary>
        /// This property holds the Ventilation Tools panel; the Ventilation System panel is
        /// ventilationSystemPanelTemplate.
        /// </summary>
        public CRevRibbonPanelTemplate ventilationtPanelTemplate { get; }
        public CRevRibbonPanelTemplate pipingSystemPanelTemplate { get; }
        public CRevRibbonPanelTemplate pipingPanelTemplate { get; }
        public CRevRibbonPanelTemplate electricalPanelTemplate { get; }
        public CRevRibbonPanelTemplate electricalCalcPanelTemplate { get; }
        public CRevRibbonPanelTemplate circuitPanelTemplate { get; }
        public CRevRibbonPanelTemplate schematicGeneralPanelTemplate { get; }
        public CRevRibbonPanelTemplate schematicCreatePanelTemplate { get; }
        public CRevRibbonPanelTemplate schematicToolPanelTemplate { get; }
        public CRevRibbonPanelTemplate schematicEditPanelTemplate { get; }
        public CRevRibbonPanelTemplate schematicLinkPanelTemplate { get; }
        public CRevRibbonPanelTemplate schematicElectricalPanelTemplate { get; }

        /// <summary>
        /// The panel under Revit's Modify tab, for commands on the selection.
        /// </summary>
        public CRevRibbonPanelTemplate contextualPanelTemplate { get; }

        /// <summary>
        /// Utilities is the last template the constructor builds before the contextual one.
        /// </summary>
        public CRevRibbonPanelTemplate utilityToolsPanelTemplate { get; }
    }
}
