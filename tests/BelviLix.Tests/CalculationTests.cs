/*
 * Runs BelviLix calculation commands on small networks described in JSON and loaded into a Host,
 * then checks the values they write back into element parameters. Network builds one duct network
 * and one pipe network from a template whose placeholders are filled in. Read converts a written
 * parameter from Revit internal units into the unit the assertion uses. Each test builds a fresh
 * Host, runs one or more commands through Host.Run, and checks the Result and what the command
 * left behind. Refusal tests note how many TaskDialog messages were shown beforehand, so they read
 * only the message this run adds.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix;
using Xunit;

namespace BelviLix.Tests
{
    public class CalculationTests
    {
        /// <summary>
        /// A duct network (air handling unit 200, duct 100, damper 210, duct 101, tee 220, run duct 102 to
        /// diffuser 230 with 100 l/s, branch duct 103 to diffuser 231) and a pipe network (boiler 300, pipe
        /// 400, valve 310, pipe 401, tee 320, run pipe 402 to radiator 330 with 0.2 l/s, branch pipe 403
        /// to radiator 331 with 0.1 l/s) whose system type has the classification given.
        /// </summary>
        private static string Network(string classification = "SupplyHydronic", string branchFlow = "1.765733", bool branchTerminal = true)
        {
            // Every calculated element gets these result parameters set to zero, so any value read
            // after a run comes from the command. paramid_number_of_devices is an integer and is
            // read with AsInteger.
            const string c = "'sharedparam_flow':0.0,'sharedparam_velocity':0.0,'sharedparam_pressure_drop':0.0,'sharedparam_setting':0.0,'sharedparam_kv':0.0,'sharedparam_sound_level':0.0,'sharedparam_diversity_factor':0.0,'paramid_number_of_devices':0";
            // The template uses single quotes so the verbatim string needs no escaping. BRANCH,
            // @C, @P and CLASS are placeholders. Sizes are in feet and connector flows in cubic
            // feet per second, so 3.531467 is 100 l/s and 0.0070629 is 0.2 l/s.
            string json = @"{'activeView':20,'selection':[100,400,210,310],'elements':[
{'id':10,'class':'Level','name':'Level 1','props':{'elevation':0.0}},
{'id':20,'class':'ViewPlan','name':'Level 1','level':10,'props':{'viewType':'FloorPlan'}},
{'id':30,'class':'DuctType','name':'Round'},{'id':35,'class':'PipeType','name':'Steel'},
{'id':36,'class':'PipingSystemType','name':'Pipes','props':{'classification':'CLASS'}},
{'id':40,'class':'FamilySymbol','name':'Tee','props':{'partType':'Tee'}},
{'id':500,'class':'PipingSystem','name':'P','props':{'baseEquipment':300}},
{'id':200,'class':'FamilyInstance','name':'AHU','category':'OST_MechanicalEquipment','point':[0,0,9],'parameters':{'sharedparam_flow':0.0,'sharedparam_sound_level':75.0},'connectors':[{'origin':[0,0,9],'direction':[-1,0,0],'shape':'Round','radius':0.5}]},
{'id':100,'class':'Duct','type':30,'curve':[[0,0,9],[6,0,9]],'parameters':{@C,'RBS_CURVE_DIAMETER_PARAM':1.0}},
{'id':210,'class':'FamilyInstance','name':'Damper','category':'OST_DuctAccessory','point':[6.5,0,9],'parameters':{@C,'RBS_LOSS_COEFFICIENT':0.5},'connectors':[{'origin':[6,0,9],'direction':[-1,0,0],'shape':'Round','radius':0.4},{'origin':[7,0,9],'direction':[1,0,0],'shape':'Round','radius':0.4}]},
{'id':101,'class':'Duct','type':30,'curve':[[7,0,9],[15,0,9]],'parameters':{@C,'RBS_CURVE_DIAMETER_PARAM':1.0}},
{'id':220,'class':'FamilyInstance','name':'Tee','category':'OST_DuctFitting','type':40,'point':[15.5,0,9],'connectors':[{'origin':[15,0,9],'direction':[-1,0,0],'shape':'Round','radius':0.5},{'origin':[16,0,9],'direction':[1,0,0],'shape':'Round','radius':0.4},{'origin':[15.5,0.5,9],'direction':[0,1,0],'shape':'Round','radius':0.4}]},
{'id':102,'class':'Duct','type':30,'curve':[[16,0,9],[26,0,9]],'parameters':{@C,'RBS_CURVE_DIAMETER_PARAM':0.8}},
{'id':230,'class':'FamilyInstance','name':'Diffuser','category':'OST_DuctTerminal','point':[26,0,9],'parameters':{@C},'connectors':[{'origin':[26,0,9],'direction':[-1,0,0],'shape':'Round','radius':0.4,'flow':3.531467}]},
{'id':103,'class':'Duct','type':30,'curve':[[15.5,0.5,9],[15.5,10.5,9]],'parameters':{@C,'RBS_CURVE_DIAMETER_PARAM':0.8}},
BRANCH
{'id':300,'class':'FamilyInstance','name':'Boiler','category':'OST_MechanicalEquipment','point':[0,30,1],'parameters':{'sharedparam_volume':0.0},'connectors':[{'origin':[0,30,1],'direction':[-1,0,0],'domain':'DomainPiping','shape':'Round','radius':0.0656}]},
{'id':400,'class':'Pipe','type':35,'curve':[[0,30,1],[10,30,1]],'parameters':{@C,@P,'RBS_PIPE_DIAMETER_PARAM':0.1312},'props':{'system':500}},
{'id':310,'class':'FamilyInstance','name':'Valve','category':'OST_PipeAccessory','point':[10.5,30,1],'parameters':{@C,'RBS_LOSS_COEFFICIENT':3.0},'connectors':[{'origin':[10,30,1],'direction':[-1,0,0],'domain':'DomainPiping','shape':'Round','radius':0.0328},{'origin':[11,30,1],'direction':[1,0,0],'domain':'DomainPiping','shape':'Round','radius':0.0328}]},
{'id':401,'class':'Pipe','type':35,'curve':[[11,30,1],[20,30,1]],'parameters':{@C,@P,'RBS_PIPE_DIAMETER_PARAM':0.1312},'props':{'system':500}},
{'id':320,'class':'FamilyInstance','name':'Tee','category':'OST_PipeFitting','type':40,'point':[20.15,30,1],'connectors':[{'origin':[20,30,1],'direction':[-1,0,0],'domain':'DomainPiping'},{'origin':[20.3,30,1],'direction':[1,0,0],'domain':'DomainPiping'},{'origin':[20.15,30.3,1],'direction':[0,1,0],'domain':'DomainPiping'}]},
{'id':402,'class':'Pipe','type':35,'curve':[[20.3,30,1],[30,30,1]],'parameters':{@C,@P,'RBS_PIPE_DIAMETER_PARAM':0.105},'props':{'system':500}},
{'id':330,'class':'FamilyInstance','name':'Radiator','category':'OST_MechanicalEquipment','point':[30,30,1],'parameters':{@C},'connectors':[{'origin':[30,30,1],'direction':[-1,0,0],'domain':'DomainPiping','shape':'Round','radius':0.0246,'flow':0.0070629}]},
{'id':403,'class':'Pipe','type':35,'curve':[[20.15,30.3,1],[20.15,40,1]],'parameters':{@C,@P,'RBS_PIPE_DIAMETER_PARAM':0.0656},'props':{'system':500}},
{'id':331,'class':'FamilyInstance','name':'Radiator','category':'OST_MechanicalEquipment','point':[20.15,40,1],'parameters':{@C},'connectors':[{'origin':[20.15,40,1],'direction':[0,-1,0],'domain':'DomainPiping','shape':'Round','radius':0.0246,'flow':0.0035315}]}]}";
            // This is the diffuser at the free end of duct 103. Its trailing comma keeps the JSON
            // valid because it sits before the boiler. Without it, duct 103 ends open. The default
            // 1.765733 ft³/s is 50 l/s.
            string branch = branchTerminal ? "{'id':231,'class':'FamilyInstance','name':'Diffuser','category':'OST_DuctTerminal','point':[15.5,10.5,9],'parameters':{@C},'connectors':[{'origin':[15.5,10.5,9],'direction':[0,-1,0],'shape':'Round','radius':0.4,'flow':" + branchFlow + "}]}," : "";
            // BRANCH is replaced first because the branch text itself contains @C. The quote swap
            // comes last, so every placeholder is matched in its single-quoted form. @P ties each
            // pipe to system type 36, whose classification CLASS sets.
            return json.Replace("BRANCH", branch).Replace("@C", c).Replace("@P", "'RBS_PIPING_SYSTEM_TYPE_PARAM':{'id':36}").Replace("CLASS", classification).Replace('\'', '"');
        }

        /// <summary>
        /// Converts a double parameter from internal units; for example, 0.5 ft becomes 152.4 mm.
        /// </summary>
        private static double Read(Host host, long id, string parameter, ForgeTypeId unit)
            => UnitUtils.ConvertFromInternalUnits(host.Get<Element>(id).LookupParameter(parameter).AsDouble(), unit);

        /// <summary>
        /// Each row runs one command on the default network and checks one written value. For
        /// example, duct 100 carries 100 + 50 = 150 l/s to the two diffusers.
        /// </summary>
        [Theory]
        [InlineData(typeof(CExtDuctWorkFlowAnalysisNew), 100, "sharedparam_flow", 150.0)]
        [InlineData(typeof(CExtDuctWorkPressureDropCalculationNew), 100, "sharedparam_pressure_drop", 0.335)]
        [InlineData(typeof(CExtDuctWorkSizingNew), 100, "RBS_CURVE_DIAMETER_PARAM", 200.0)]
        [InlineData(typeof(CExtDuctWorkBalancingNew), 231, "sharedparam_setting", 0.421)]
        [InlineData(typeof(CExtDuctWorkSoundCalcNew), 231, "sharedparam_sound_level", 69.49)]
        [InlineData(typeof(CExtPipeWorkSizingNew), 400, "RBS_PIPE_DIAMETER_PARAM", 20.0)]
        [InlineData(typeof(CExtpipeWorkPressureDropCalculationNew), 310, "sharedparam_pressure_drop", 1366.3)]
        [InlineData(typeof(CExtPipeWorkBalancingNew), 330, "sharedparam_setting", 225.3)]
        [InlineData(typeof(CExtPipeWorkWaterBalancingNew), 330, "sharedparam_kv", 15.17)]
        [InlineData(typeof(CExtPipeWorkWaterSizingNew), 400, "sharedparam_flow", 0.24)]
        [InlineData(typeof(CExtGasCalculationNew), 400, "sharedparam_flow", 0.255)]
        [InlineData(typeof(CExtDiversityFactors), 400, "sharedparam_diversity_factor", 0.998)]
        [InlineData(typeof(CExtHeatingAndCoolingDiversity), 401, "paramid_number_of_devices", 2.0)]
        [InlineData(typeof(CExtDrySprinklerCalculation), 300, "sharedparam_volume", 10.58)]
        public void EachCalculationWritesItsResultToTheNetwork(Type command, long id, string parameter, double expected)
        {
            Host host = new Host(Network());

            // Activator needs each command type to have a public parameterless constructor. Only
            // the Result is checked, so the message is discarded.
            Assert.Equal(Result.Succeeded, host.Run((IExternalCommand)Activator.CreateInstance(command), out _));

            // Chooses the unit from the parameter name. RBS_ sizes are in millimetres, flow in
            // l/s, volume in litres, drop and setting in pascals. Anything else, such as Kv, sound
            // level or diversity factor, is a plain number.
            ForgeTypeId unit = parameter.StartsWith("RBS_") ? UnitTypeId.Millimeters : parameter.EndsWith("flow") ? UnitTypeId.LitersPerSecond
                : parameter.EndsWith("volume") ? UnitTypeId.Liters : parameter.EndsWith("drop") || parameter.EndsWith("setting") ? UnitTypeId.Pascals : UnitTypeId.General;
            // paramid values are integers, read raw without unit conversion.
            double written = parameter.StartsWith("paramid") ? host.Get<Element>(id).LookupParameter(parameter).AsInteger() : Read(host, id, parameter, unit);
            // The tolerance is 1% of the expected value, for example ±1.5 l/s around 150 l/s.
            Assert.Equal(expected, written, expected * 0.01);
        }

        [Fact]
        public void ComponentSizingGivesTheComponentsTheirDuctsAndPipesSize()
        {
            Host host = new Host(Network());

            Assert.Equal(Result.Succeeded, host.Run(new CExtComponentSizingVen(), out _));
            Assert.Equal(Result.Succeeded, host.Run(new CExtComponentSizingPiping(), out _));

            // Damper 210's outlet starts at a radius of 0.4 ft and must end at 0.5 ft, half the
            // 1.0 ft diameter of duct 101 joined to it.
            Assert.Equal(0.5, host.Get<FamilyInstance>(210).MEPModel.ConnectorManager.Lookup(1).Radius, 6);
            // Valve 310's inlet goes from 0.0328 ft to 0.0656 ft, half the 0.1312 ft diameter of
            // pipe 400.
            Assert.Equal(0.0656, host.Get<FamilyInstance>(310).MEPModel.ConnectorManager.Lookup(0).Radius, 6);
        }

        [Fact]
        public void TheWalkThroughATeeSplitsTheFlowAndGivesTheBranchItsLoss()
        {
            // Both outlets alike: 100 l/s each through equal ducts, so only the tee's loss tells them apart.
            Host host = new Host(Network(branchFlow: "3.531467"));

            Assert.Equal(Result.Succeeded, host.Run(new CExtDuctWorkPressureDropCalculationNew(), out _));

            // Duct 101 feeds the tee, so it carries both outlets' flow: 100 + 100 l/s.
            Assert.Equal(200.0, Read(host, 101, "sharedparam_flow", UnitTypeId.LitersPerSecond), 2);
            Assert.Equal(100.0, Read(host, 103, "sharedparam_flow", UnitTypeId.LitersPerSecond), 2);
            double velocity = Read(host, 103, "sharedparam_velocity", UnitTypeId.MetersPerSecond);
            // Ducts 102 and 103 are both 0.8 ft across and 10 ft long and carry the same flow. The
            // difference between their drops is therefore what the tee adds on the branch.
            double branchLess = Read(host, 103, "sharedparam_pressure_drop", UnitTypeId.Pascals) - Read(host, 102, "sharedparam_pressure_drop", UnitTypeId.Pascals);
            // Expected: 0.8 times the dynamic pressure ρv²/2 of the branch velocity, with air at
            // 1.2 kg/m³.
            Assert.Equal((1.0 - 0.2) * 1.2 * velocity * velocity / 2, branchLess, 3);
        }

        [Fact]
        public void ASelectedEquipmentCalculatesTheNetworkJoinedToItsOutlet()
        {
            // An air handling unit 200 with a return duct 101 to grille 231 on its first connector and a supply duct 100 to
            // diffuser 230 on its outlet, 400 l/s each.
            string side = "{'id':10Y,'class':'Duct','type':30,'curve':[[0,Y,9],[10,Y,9]],'parameters':{'sharedparam_flow':0.0,'RBS_CURVE_DIAMETER_PARAM':1.0}},"
                + "{'id':23Y,'class':'FamilyInstance','category':'OST_DuctTerminal','point':[10,Y,9],'connectors':[{'origin':[10,Y,9],'direction':[-1,0,0],'shape':'Round','radius':0.5,'flow':14.12587}]}";
            // The connector at 0,1,9 marked In meets duct 101, and the one at 0,0,9 marked Out
            // meets duct 100. Replacing Y gives ids 100/230 at y 0 and 101/231 at y 1. Each
            // terminal's 14.12587 ft³/s is 400 l/s.
            Host host = new Host(("{'activeView':20,'selection':[200],'elements':[{'id':20,'class':'ViewPlan','props':{'viewType':'FloorPlan'}},{'id':30,'class':'DuctType'},"
                + "{'id':200,'class':'FamilyInstance','category':'OST_MechanicalEquipment','point':[0,0,9],'parameters':{'sharedparam_flow':0.0},'connectors':["
                + "{'origin':[0,1,9],'direction':[1,0,0],'shape':'Round','radius':0.5,'flowDirection':'In'},{'origin':[0,0,9],'direction':[1,0,0],'shape':'Round','radius':0.5,'flowDirection':'Out'}]},"
                + side.Replace("Y", "0") + "," + side.Replace("Y", "1") + "]}").Replace('\'', '"'));

            Assert.Equal(Result.Succeeded, host.Run(new CExtDuctWorkFlowAnalysisNew(), out _));

            // Only the outlet side is calculated; return duct 101 keeps its initial zero.
            Assert.Equal(400.0, Read(host, 100, "sharedparam_flow", UnitTypeId.LitersPerSecond), 2);
            Assert.Equal(0.0, Read(host, 101, "sharedparam_flow", UnitTypeId.LitersPerSecond));
        }

        [Fact]
        public void WaterBalancingGivesTheIndexPathsValveNoKv()
        {
            // Radiator 330 at 0.5 l/s is on the index path; its Kv of an earlier run must not stay.
            Host host = new Host(Network().Replace("0.0070629", "0.0176573"));
            // Seeds radiator 330 with a Kv of 1.825 in a committed transaction, as an earlier run
            // would leave it. The transaction is closed before Run so the command can open its
            // own.
            using (Transaction t = new Transaction(host.Doc, "earlier run"))
            {
                t.Start();
                host.Get<Element>(330).LookupParameter("sharedparam_kv").Set(1.825);
                t.Commit();
            }

            Assert.Equal(Result.Succeeded, host.Run(new CExtPipeWorkWaterBalancingNew(), out _));

            // As the index path's valve, it gets neither a setting nor a Kv.
            Assert.Equal(0.0, Read(host, 330, "sharedparam_setting", UnitTypeId.Pascals));
            Assert.Equal(0.0, Read(host, 330, "sharedparam_kv", UnitTypeId.General));
        }

        [Fact]
        public void TheDiversityFactorFollowsTheNetworksMedium()
        {
            Host host = new Host(Network("OtherPipe"));

            Assert.Equal(Result.Succeeded, host.Run(new CExtGasDiversity(), out _));

            // Two gas appliances run at 0.85 of their summed flow; one alone at its own.
            Assert.Equal(0.85, Read(host, 400, "sharedparam_diversity_factor", UnitTypeId.General), 3);
            // Pipe 403 feeds only radiator 331, while pipe 400 carries both radiators.
            Assert.Equal(1.0, Read(host, 403, "sharedparam_diversity_factor", UnitTypeId.General), 3);
        }

        [Theory]
        [InlineData("open end", false, "1.765733", "The network has an open end at Ducts (103).")]
        [InlineData("no flow", true, "0.0", "The terminal Diffuser (231) has no flow.")]
        public void ANetworkThatCantBeCalculatedIsRefusedAndNothingIsWritten(string fault, bool branchTerminal, string branchFlow, string message)
        {
            // In the open-end case, diffuser 231 is left out so duct 103 leads nowhere. In the
            // no-flow case, it is present with a flow of 0.0.
            Host host = new Host(Network(branchFlow: branchFlow, branchTerminal: branchTerminal));
            // TaskDialog.Shown spans all tests, so this count indexes the first message the run
            // adds.
            int shown = TaskDialog.Shown.Count;

            Assert.Equal(Result.Cancelled, host.Run(new CExtDuctWorkFlowAnalysisNew(), out _));

            Assert.True(TaskDialog.Shown[shown].Contains(message), fault);
            // Duct 100 still holds the template's zero, so the refusal came before any write.
            Assert.Equal(0.0, Read(host, 100, "sharedparam_flow", UnitTypeId.LitersPerSecond));
        }

        [Fact]
        public void ACalculationWithNothingSelectedAndNoNetworkInViewIsRefused()
        {
            Host host = new Host(Host.Project);
            // With the selection cleared, the command has no selected part to start from.
            host.UIApp.ActiveUIDocument.Selection.SetElementIds(new ElementId[0]);
            int shown = TaskDialog.Shown.Count;

            Assert.Equal(Result.Cancelled, host.Run(new CExtPipeWorkSizingNew(), out _));

            Assert.Contains("Nothing to calculate: select a part of the pipe network.", TaskDialog.Shown[shown]);
        }
    }
}
