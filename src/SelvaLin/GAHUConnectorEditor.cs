/*
 * Edits the family behind a placed air-handling-unit box: it opens the box's family document,
 * syncs its size, and maps the box's six planar faces by normal direction. It also removes family
 * connectors that match open (unconnected) instance connectors, together with their host instances
 * and parameters, and then loads the family back into the project while keeping pipe and duct
 * connections. The constructor runs init, which pushes the instance dimensions into the family,
 * snapshots the instance connectors and builds the face map. The family document stays open until
 * Dispose closes it without saving.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Globalization;

namespace SelvaLin
{
  public class GAHUConnectorEditor : IDisposable
  {
    /// <summary>
    /// The placed box in the project; its size parameters, connectors and transform are read from
    /// this element.
    /// </summary>
    protected FamilyInstance m_gahuInstance = null;
    protected Document m_projectDoc = null;
    /// <summary>
    /// Editable copy of the box's family, opened by EditFamily; every geometry and connector edit
    /// in this class happens here, not in the project.
    /// </summary>
    protected Document m_familyDoc = null;

    /// <summary>
    /// Box faces keyed by a rounded-normal fingerprint such as "N_1_0_0", filled by getFaceSet.
    /// </summary>
    protected Dictionary<string, PlanarFace> m_boxFaces;

    protected double m_boxLength;  // Instance prm
    protected double m_boxWidth;  // Instance prm
    protected double m_boxHeight;  // Instance prm

    /// <summary>
    /// Snapshot of the instance's connectors, taken once in init and later matched against family
    /// connectors by origin.
    /// </summary>
    protected List<ConnectorDataByInstanceCS> m_existingConnectors;
    
    public GAHUConnectorEditor(FamilyInstance boxInstance)
    {
      m_gahuInstance = boxInstance;
      m_projectDoc = boxInstance.Document;
      // EditFamily opens a separate family document, so from here on it must be closed, which is
      // why a failing init is caught below.
      m_familyDoc = m_projectDoc.EditFamily(boxInstance.Symbol.Family);
      m_boxFaces = new Dictionary<string, PlanarFace>();
      m_existingConnectors = new List<ConnectorDataByInstanceCS>();
      try
      {
        init();
      }
      catch
      {
        // Closes the just-opened family document before rethrowing, because the caller never
        // receives an object it could dispose.
        Dispose();
        throw;
      }
    }

    void si()
    {
      m_familyDoc = null;
    }

    //  Collect box instance data and create family editing documents for manipulation
    //
    protected void init()
    {
      RevitCommon.GetValue< double >(m_gahuInstance, GAHUPredefined.AHULengthStr, ref m_boxLength);
      RevitCommon.GetValue< double >(m_gahuInstance, GAHUPredefined.AHUWidthStr, ref m_boxWidth);
      RevitCommon.GetValue< double >(m_gahuInstance, GAHUPredefined.AHUHeightStr, ref m_boxHeight);
      
      // Must run before getFaceSet, which finds the box extrusion by comparing its depth and
      // volume with these same three values.
      setInstanceDimensionsToFamilyDocument();
      collectExistingConnectors();
      getFaceSet();
    }


     protected bool setInstanceDimensionsToFamilyDocument()
    {
      // Own transaction on the family document, committed immediately, so the family geometry
      // regenerates at the instance's size.
      using (Transaction transationSetInstDim = new Transaction(m_familyDoc, "Set Instance Dim"))
      {
        transationSetInstDim.Start();
        FamilyParameter LengthFamPrm = m_familyDoc.FamilyManager.get_Parameter(GAHUPredefined.AHULengthStr);
        FamilyParameter WidthFamPrm = m_familyDoc.FamilyManager.get_Parameter(GAHUPredefined.AHUWidthStr);
        FamilyParameter HeightFamPrm = m_familyDoc.FamilyManager.get_Parameter(GAHUPredefined.AHUHeightStr);

        m_familyDoc.FamilyManager.Set(LengthFamPrm, m_boxLength);
        m_familyDoc.FamilyManager.Set(WidthFamPrm, m_boxWidth);
        m_familyDoc.FamilyManager.Set(HeightFamPrm, m_boxHeight);

        transationSetInstDim.Commit();
      }
      return true;
    }

    //  collect box faces to dictionary. This is used in connector hosting
    //  faces are associated to their respective normal direction
    //
    protected bool getFaceSet()
    {
      m_boxFaces.Clear();

      FilteredElementCollector extrusionCollector = new FilteredElementCollector(m_familyDoc);
      extrusionCollector.WhereElementIsNotElementType();
      extrusionCollector.OfClass(typeof(Extrusion));
      List<Element> extrusions = new List<Element>(extrusionCollector.ToElements());
      Options opt = new Options();
      opt.ComputeReferences = true;
      Solid solKabel = null;
      Extrusion extr = null;
      bool boxFound = false;
      foreach (Element Ins in extrusions)
      {
        extr = Ins as Extrusion;
        // Extrusion depth is the sum of the absolute start and end offsets, e.g. offsets 0 and -3
        // give depth 3.
        double depth = Math.Abs(extr.StartOffset) + Math.Abs(extr.EndOffset);

        // Skips extrusions whose depth matches none of length, width or height within 0.00001.
        if (Math.Abs(depth - m_boxLength) > 0.00001 && Math.Abs(depth - m_boxWidth) > 0.00001 && Math.Abs(depth - m_boxHeight) > 0.00001)
        {
          continue;
        }

        BoundingBoxXYZ boundingBox = extr.get_BoundingBox(null);
        double width = boundingBox.Max.X - boundingBox.Min.X;
        // Despite the names, this multiplies bounding-box extents in X and Y, and the next line
        // multiplies in Z, giving the bounding-box volume.
        double length = (boundingBox.Max.Y - boundingBox.Min.Y)*width;
        double volume = (boundingBox.Max.Z - boundingBox.Min.Z)*length;

        // Box accepted when bounding volume equals length×width×height within 0.001, e.g. 2×3×4
        // gives 24; the first match wins.
        if (Math.Abs(volume-m_boxWidth*m_boxLength*m_boxHeight ) <= 0.001)
        {
          boxFound = true;
          break;
        }
      }

      // With no matching extrusion the map was just cleared, so this returns false.
      if (!boxFound)
        return m_boxFaces.Count == 6;

      // Only the first Solid in the extrusion's geometry is used for faces.
      foreach (GeometryObject geomobj in extr.get_Geometry(opt))
      {
        Solid solPipeSolid = geomobj as Solid;
        if (null != solPipeSolid)
        {
          solKabel = solPipeSolid;
          break;
        }
      }
 
      foreach (Face Fac in solKabel.Faces)
      {
        PlanarFace faceBox = Fac as PlanarFace;
        if (null != faceBox)
        {

          // Each normal component is rounded to a whole number, so axis-aligned faces give keys
          // like "N_0_0_1" or "N_-1_0_0"; two faces with the same rounded normal would make Add
          // throw.
          string normalFingerPrint = "N_" + Convert.ToString(Math.Round(faceBox.FaceNormal.X, 0), CultureInfo.InvariantCulture) + "_" +
              Convert.ToString(Math.Round(faceBox.FaceNormal.Y, 0), CultureInfo.InvariantCulture) + "_" +
              Convert.ToString(Math.Round(faceBox.FaceNormal.Z, 0), CultureInfo.InvariantCulture);
          m_boxFaces.Add(normalFingerPrint, faceBox);
        }
      }


      // True only when exactly six planar faces were mapped, i.e. one per axis direction.
      return m_boxFaces.Count == 6;
    }

    //  Get intersected face with comparison using input origin and normal,
    //  first face matching with origin inside and normal condition fullfilled (parallel or antiparallel ) 
    //  is chosen
   //
    protected PlanarFace getConnectorFace(FamilyInstance holderIns, XYZ connectorOrigin, XYZ connectorZdirection)
    {
      PlanarFace pr;
      PlanarFace retPlanarFace = null;
      Options opt = new Options();
      opt.ComputeReferences = true;

      CurveArray CurArrPipe = new CurveArray();
      List<Solid> solPipes = new List<Solid>();

      // Splits the holder's geometry into curves and solids; only the solids are searched here.
      RevitCommon.CurvesAndSolidsFromInstance(holderIns.get_Geometry(opt), CurArrPipe, solPipes, true);

      foreach (Solid sol in solPipes)
      {
        // Zero-volume solids carry no real faces to host a connector and are skipped.
        if (sol.Volume == 0)
          continue;

        foreach (Face fac in sol.Faces)
        {
          pr = fac as PlanarFace;

          if (null == pr)
            continue;
          IntersectionResult vNewPipeOrigin = pr.Project(connectorOrigin);
          if (vNewPipeOrigin == null)
            continue;
          bool bInside = pr.IsInside(vNewPipeOrigin.UVPoint);
          // Projection distance under 0.000001 means the connector origin lies in the face's
          // plane, not just somewhere in front of it.
          bool bOrigin = vNewPipeOrigin.XYZPoint.DistanceTo(connectorOrigin) < 0.000001 ? true : false;
          // The connector Z axis may point along the face normal or against it; both count.
          bool bParallel = connectorZdirection.IsAlmostEqualTo(pr.FaceNormal, 0.000001) || connectorZdirection.Negate().IsAlmostEqualTo(pr.FaceNormal, 0.000001);

          if (bInside && bOrigin && bParallel)
          {
            retPlanarFace = pr;
            break;
          }
        }

        if (null != retPlanarFace)
          break;
      }
      return retPlanarFace;
    }

    //  To keep on eye of existing unconnected connectors
    //
    protected void collectExistingConnectors()
    {
      // Get connectors is instance level!
      //
      if (null != m_gahuInstance.MEPModel && null != m_gahuInstance.MEPModel.ConnectorManager && null != m_gahuInstance.MEPModel.ConnectorManager.Connectors)
      {
        foreach (Connector conn in m_gahuInstance.MEPModel.ConnectorManager.Connectors)
        {
          // Origin and axes pass through the instance transform so they can be compared with
          // family connector origins in clearOpenEndConnectors.
          XYZ connectorOrigin = RevitCommon.TransformTo(conn.CoordinateSystem.Origin, m_gahuInstance.GetTransform(), false);
          XYZ connDirZ = RevitCommon.TransformTo(conn.CoordinateSystem.BasisZ, m_gahuInstance.GetTransform(), true);
          XYZ connDirX = RevitCommon.TransformTo(conn.CoordinateSystem.BasisX, m_gahuInstance.GetTransform(), true);
          double dHeight = 0.0, dWidth = 0.0, dDia = 0.0;

          // Round connectors fill only the diameter slot (from Radius); other shapes fill width
          // and height, leaving the others 0.
          if (conn.Shape == ConnectorProfileType.Round)
            dDia = conn.Radius;
          else
          {
            dWidth = conn.Width;
            dHeight = conn.Height;
          }

          ConnectorDataByInstanceCS connDataInGAHU = new ConnectorDataByInstanceCS(
              connectorOrigin,
              connDirZ,
              connDirX,
              conn.IsConnected,
              conn.Shape,
              dWidth,
              dHeight,
              dDia,
              conn.DuctSystemType, conn.Direction);


          m_existingConnectors.Add(connDataInGAHU);
        }

      }
    }

    //  Loose connectors are cut by clearing and affiliate parameters. Parameters used only for specific connector are removed.
    //  
    protected bool clearOpenEndConnectors()
    {

      // Edits the family document without starting a transaction, so the caller must have one open
      // there.
      FilteredElementCollector foundConnectors = new FilteredElementCollector(m_familyDoc);
      foundConnectors.WhereElementIsNotElementType().OfClass(typeof(ConnectorElement));
      List<Element> existingConnectors = new List<Element>(foundConnectors.ToElements());
      XYZ connectorOrigin;
      XYZ connectorZdirection;
      List<FamilyParameter> paramsToMarkedForDelete;
      FamilyParameter diameterFamPrm, widthFamPrm, heightFamPrm;

      foreach (ConnectorElement conn in existingConnectors)
      {
        bool bManualHide = true;
        foreach (ConnectorDataByInstanceCS connData in m_existingConnectors)
        {
          // A family connector is removed only when an instance connector sits at the same origin
          // (within 0.000001) and is not connected; connected or unmatched connectors are kept.
          if (connData.Origin.DistanceTo(conn.Origin) < 0.000001 && !connData.IsConnected)
          {
            bManualHide = false;
            break;
          }
        }
        paramsToMarkedForDelete = new List<FamilyParameter>();
        if (!bManualHide)
        {
          // Only the size parameters linked to this connector are collected: height and width for
          // rectangular, diameter for round.
          if (conn.Shape == ConnectorProfileType.Rectangular)
          {
            heightFamPrm = m_familyDoc.FamilyManager.GetAssociatedFamilyParameter(conn.get_Parameter(BuiltInParameter.RBS_CONNECTOR_HEIGHT));
            if (null != heightFamPrm)
              paramsToMarkedForDelete.Add(heightFamPrm);

            widthFamPrm = m_familyDoc.FamilyManager.GetAssociatedFamilyParameter(conn.get_Parameter(BuiltInParameter.RBS_CONNECTOR_WIDTH));
            if (null != widthFamPrm)
              paramsToMarkedForDelete.Add(widthFamPrm);
          }
          else if (conn.Shape == ConnectorProfileType.Round)
          {
            diameterFamPrm = m_familyDoc.FamilyManager.GetAssociatedFamilyParameter(conn.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM));
            if (null != diameterFamPrm)
              paramsToMarkedForDelete.Add(diameterFamPrm);
          }

          foreach (FamilyParameter famPrm in paramsToMarkedForDelete)
            m_familyDoc.FamilyManager.RemoveParameter(famPrm);

          // Origin and Z axis are copied before the element is deleted, because the holder search
          // below needs them afterwards.
          connectorOrigin = new XYZ(conn.CoordinateSystem.Origin.X, conn.CoordinateSystem.Origin.Y, conn.CoordinateSystem.Origin.Z);

          connectorZdirection = new XYZ(conn.CoordinateSystem.BasisZ.X, conn.CoordinateSystem.BasisZ.Y, conn.CoordinateSystem.BasisZ.Z);

          m_familyDoc.Delete(conn.Id);
          clearOpenEndConnectorHolder(connectorOrigin, connectorZdirection);
        }
      }

      return true;
    }

    //  Just find the matching box connector host instance
    //
    protected bool clearOpenEndConnectorHolder(XYZ connectorOrigin, XYZ connectorZdirection)
    {

      FilteredElementCollector foundConnectorHostInstances = new FilteredElementCollector(m_familyDoc);
      foundConnectorHostInstances.WhereElementIsNotElementType().OfClass(typeof(FamilyInstance));
      List<Element> existingConnectorHosts = new List<Element>(foundConnectorHostInstances.ToElements());
      FamilyInstance parConnectorHostingInstance = null;


      // The first family instance whose geometry has a face at the connector origin, facing along
      // the connector axis, is taken as its holder.
      foreach (FamilyInstance conn in existingConnectorHosts)
      {
        if (null != getConnectorFace(conn, connectorOrigin, connectorZdirection))
        {
          parConnectorHostingInstance = conn;
          break;
        }

      }
      if (null == parConnectorHostingInstance)
        return false;


      List<FamilyParameter> paramsToMarkedForDelete = new List<FamilyParameter>();
      FamilyParameter famPrm;

      // Associated family parameters are gathered before deleting the instance, since its
      // parameters cannot be read once it is gone.
      foreach (Parameter ins_param in parConnectorHostingInstance.Parameters)
      {
        famPrm = m_familyDoc.FamilyManager.GetAssociatedFamilyParameter(ins_param);

        if (null != famPrm)
          paramsToMarkedForDelete.Add(famPrm);
      }

      m_familyDoc.Delete(parConnectorHostingInstance.Id);

      foreach (FamilyParameter fam_param in paramsToMarkedForDelete)
        m_familyDoc.FamilyManager.RemoveParameter(fam_param);

      return true;
    }


    //  first: Remove connectors
    //  second: Clean all the params that are not instance 
    //  Third: Load to project
    //
    protected bool loadToProject(Dictionary< string, double > instanceParamValues)
    {
      bool ok = true;
      using (Transaction transactionLoadBack = new Transaction(m_projectDoc, "LoadBack"))
      {
        transactionLoadBack.Start();

        try
        {
          // Keyed by connector Id; a connector referencing two qualifying elements would make Add
          // throw, which the outer catch turns into a rollback.
          Dictionary< int, Connector > connectedTo = new Dictionary< int, Connector >();

          // Disconnect all parameters while loading to project
          // After updates are tried to connect back to original or to nearest available connector
          // This will prevent errors because of open ends being closed etc.
          if ( null != m_gahuInstance.MEPModel && null != m_gahuInstance.MEPModel.ConnectorManager )
          {
            foreach ( Connector conn in m_gahuInstance.MEPModel.ConnectorManager.Connectors )
            { 
              ConnectorSet connRefSet = conn.AllRefs;
              if ( null != connRefSet )
              {
                ConnectorSetIterator connSetItr = connRefSet.ForwardIterator();
                while ( connSetItr.MoveNext() )
                {
                  Connector connRef = (Connector)connSetItr.Current;
                  // References owned by the box itself are skipped; only links to other elements
                  // are recorded and broken.
                  if ( null != connRef && connRef.Owner.UniqueId != conn.Owner.UniqueId )
                  {
                    // Only End, Curve and Physical references are remembered for reconnection, but
                    // every foreign reference is disconnected.
                    if ( ConnectorType.End == connRef.ConnectorType || ConnectorType.Curve == connRef.ConnectorType || ConnectorType.Physical == connRef.ConnectorType )
                      connectedTo.Add( conn.Id, connRef );
                    conn.DisconnectFrom( connRef );
                  }
                }
              }
            }

            // NOTE ! This must be here because Revit will crash (at least in 2014) if following LoadFamilyDocument
            // is done without having committed disconnections yet!
            m_projectDoc.Regenerate();
          }

          // Note the missing last 2 parameters, missing for a reason! 
          // They would cause Revit to reload the family and new param values (that have changed sice last load)
          // would not be present!
          //
          Family refreshedFamily = RevitCommon.LoadFamilyDocument( m_familyDoc, m_projectDoc, transactionLoadBack, true, m_gahuInstance.Symbol.FamilyName, m_gahuInstance.Symbol.Name, true );

          ok = ( null != refreshedFamily );


          if ( ok )
          {
            // Instance values are written after loading so the reloaded family does not overwrite
            // them.
            foreach ( string pName in instanceParamValues.Keys )
              RevitCommon.SetValue( m_gahuInstance, pName, instanceParamValues[ pName ] );

            if ( null != m_gahuInstance.MEPModel && null != m_gahuInstance.MEPModel.ConnectorManager )
            {
              foreach ( Connector conn in m_gahuInstance.MEPModel.ConnectorManager.Connectors )
              {
                Connector conRef;
                // Connectors are re-paired by Id, so only connectors that keep their Id after the
                // reload get their link back.
                if ( !connectedTo.TryGetValue( conn.Id, out conRef ) )
                  continue;

                try
                {
                  // A single failed reconnection is ignored so the remaining connectors and the
                  // load itself still commit.
                  conRef.ConnectTo( conn );
                }
                catch ( Exception )
                {
                }
              }
            }
          }
        }
        catch ( Exception )
        {
          // Any failure, including a null family from the load, rolls back the whole transaction,
          // disconnections included.
          ok = false;
        }
        finally
        {
          if ( ok )
            transactionLoadBack.Commit();
          else
            transactionLoadBack.RollBack();
        }
      }
      return ok;
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Closes the family document without saving; IsValidObject guards against a document that
        // is already closed.
        if (null != m_familyDoc && m_familyDoc.IsValidObject)
          m_familyDoc.Close(false);
        // Setting the field to null makes a second Dispose call do nothing.
        m_familyDoc = null;
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
