/*
 * Rebuilds a room's indicator list from scratch on each update and tells the updates manager which
 * objects need refreshing because of it. UpdateIndicators snapshots the current indicators, lets
 * ProcessRemovedObjects invalidate the partners of deleted objects and empty the list, then
 * refills it with proximity, cutout/overlap and join indicators, and finally compares the snapshot
 * with the new list. The cutout/overlap and join passes invalidate faces whenever they create an
 * indicator, while the last pass invalidates both objects of any intrusive indicator that
 * disappeared. Every pass after the clear only appends to room.Indicators, so the clear must come
 * first.
 */
using System.Collections.Generic;
using System.Linq;
using Priteza.Geom2D.Shapes;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Indicators;
using Priteza.WP.Views.TwoD.Helpers;
using GalmeRel;
using GalmeRel.Measurements;
using GalmeRel.Shapes2;

namespace Priteza.WP.Commands.Updates {
public class IndicatorUpdater {
    /// <summary>
    /// Order matters: the removed-object pass reads the indicators before clearing them, and the
    /// last pass needs both the snapshot and the fully rebuilt list.
    /// </summary>
    public void UpdateIndicators(Room room, IUpdatesManager updatesManager, HashSet<object> addedOrUpdatedObjects, HashSet<object> removedObjects) {
        // ToList makes a new list, so the snapshot survives the Clear done in
        // ProcessRemovedObjects and can be compared with the rebuilt indicators at the end.
        List<IIndicator> oldIndicators = room.Indicators.ToList();

        //! Process removed objects
        ProcessRemovedObjects(room, updatesManager, removedObjects);

        //! Proximity
        UpdateProximityIndicators(room);

        //! Cutouts
        UpdateSurfaceCutoutOverlapIndicators(room, updatesManager);

        //! Surface joins
        UpdateSurfaceJoinIndicators(room, updatesManager);

        //! Process removed indicators
        ProcessRemovedIndicators(updatesManager, oldIndicators, room.Indicators);
    }

    /// <summary>
    /// For each deleted object, invalidates the other object of every indicator that names it,
    /// because that partner was shown with an indicator that is about to vanish.
    /// </summary>
    private void ProcessRemovedObjects(Room room, IUpdatesManager updatesManager, HashSet<object> removedObjects) {
        foreach(object removedObject in removedObjects) {
            foreach(IIndicator indicator in room.Indicators.GetIndicatorsForObject(removedObject)) {
                if(ReferenceEquals(indicator.Object1, removedObject)) {
                    updatesManager.InvalidateObject(indicator.Object2);
                }
                else if(ReferenceEquals(indicator.Object2, removedObject)) {
                    updatesManager.InvalidateObject(indicator.Object1);
                }
            }
        }
        // Emptying here is why every later pass only adds: all indicators are recomputed from the
        // current geometry.
        room.Indicators.Clear();    // Clear all indicators
    }

    /// <summary>
    /// Only intrusive indicators are checked. An old one counts as still present when a new
    /// indicator of the exact same runtime type links the same two objects by reference, in either
    /// order; otherwise both of its objects are invalidated. Example: an overlap between faces A
    /// and B last time and none now invalidates A and B.
    /// </summary>
    private void ProcessRemovedIndicators(IUpdatesManager updatesManager, List<IIndicator> oldIndicators, List<IIndicator> newIndicators) {
        foreach(IIndicator oldIndicator in oldIndicators) {
            if(!oldIndicator.IsIntrusive) {
                continue;
            }
            bool found = false;
            foreach(IIndicator newIndicator in newIndicators) {
                if(ReferenceEquals(newIndicator.Object1, oldIndicator.Object1) &&
                    ReferenceEquals(newIndicator.Object2, oldIndicator.Object2) &&
                    newIndicator.GetType() == oldIndicator.GetType()) {
                    found = true;
                    break;
                }
                else if(ReferenceEquals(newIndicator.Object2, oldIndicator.Object1) &&
                    ReferenceEquals(newIndicator.Object1, oldIndicator.Object2) &&
                    newIndicator.GetType() == oldIndicator.GetType()) {
                    found = true;
                    break;
                }
            }
            if(!found) {
                updatesManager.InvalidateObject(oldIndicator.Object1);
                updatesManager.InvalidateObject(oldIndicator.Object2);
            }
        }
    }

    /// <summary>
    /// Adds a ProximityIndicator for each mural or room object whose bounding box lies within
    /// Settings.ProximityIndicatorDistance of a wall's top-view bounding box; one item can get
    /// several, one per nearby wall. Nothing is invalidated here.
    /// </summary>
    private void UpdateProximityIndicators(Room room) {
        // Wall boxes are built once so the item loop does not recompute each wall polygon per
        // item.
        Dictionary<Wall, BoundingBoxN<Float2>> wallBoundingBoxes = new Dictionary<Wall, BoundingBoxN<Float2>>();
        foreach(Wall wall in room.Walls) {
            wallBoundingBoxes.Add(wall, BoundingBoxN.FromPoints(WallDrawer.GetTopViewWallPolygon(wall).Select(t => t.ToNativeUnits())));
        }
        foreach(IBoxPositionedItem positionedItem in room.Murals.Cast<IBoxPositionedItem>().Concat(room.Objects.Cast<IBoxPositionedItem>())) {
            // The item's footprint is the rectangle from its XY location, XY scale and rotation,
            // converted to native units to match the wall boxes.
            BoundingBoxN<Float2> itemBoundingBox = BoundingBoxN.FromPoints(PolygonBuilder.MakeRectangle(positionedItem.Position.Location.XY(), positionedItem.Position.Scale.XY(), positionedItem.Position.Rotation).ToNativeArray());
            foreach(KeyValuePair<Wall, BoundingBoxN<Float2>> keyValuePair in wallBoundingBoxes) {
                Distance distanceTo = itemBoundingBox.DistanceTo(keyValuePair.Value);
                // Inclusive comparison: an item exactly at the threshold distance still gets an
                // indicator.
                if(distanceTo <= Settings.ProximityIndicatorDistance) {
                    room.Indicators.Add(new ProximityIndicator(positionedItem, keyValuePair.Key));
                }
            }
        }
    }
    
    /// <summary>
    /// Checks every ordered pair of faces from different constructions for faces lying in the same
    /// plane while facing opposite ways, i.e. back to back. Pairs where either parent is a
    /// half-aperture or aperture become cutout indicators, the rest overlap indicators, and each
    /// new indicator invalidates both faces.
    /// </summary>
    private void UpdateSurfaceCutoutOverlapIndicators(Room room, IUpdatesManager updatesManager) {
        List<SurfaceCutoutIndicator> cutoutIndicators = new List<SurfaceCutoutIndicator>();
        List<SurfaceOverlapIndicator> overlapIndicators = new List<SurfaceOverlapIndicator>();

        ConstructionFace[] faces = room.GetAllConstructions().GetAllFaces();

        foreach(ConstructionFace left in faces) {
            foreach(ConstructionFace right in faces) {
                if(ReferenceEquals(left, right)) {
                    continue;
                }
                // Faces of the same construction are never compared with each other.
                if(ReferenceEquals(left.Parent, right.Parent)) {
                    continue;
                }

                // Opposite normals sum to roughly zero; for example (0,1,0) and (0,-1,0) give
                // (0,0,0).
                var normalsAdd = right.CoordinateSpace.Normal + left.CoordinateSpace.Normal;

                if(normalsAdd.EpsilonEquals(Float3.Zero, Settings.OverlapIndicatorEpsilon)) {
                    // Projects right's origin onto left's plane and measures how far it moved;
                    // near zero means right's origin already lies in left's plane.
                    float distance = left.CoordinateSpace.ToGlobalSpace(left.CoordinateSpace.Project(right.CoordinateSpace.Origin)).ToNativeUnits().DistanceTo(right.CoordinateSpace.OriginNative);
                    if(MathHelper.EpsilonEquals(distance, 0, Settings.OverlapIndicatorEpsilon)) {
                        // 1 when either face belongs to a floor or ceiling, otherwise 0; passed to
                        // the indicator unchanged.
                        int overlapState = (right.Parent is Floor || right.Parent is Ceiling || left.Parent is Floor || left.Parent is Ceiling) ? 1 : 0;

                        // Half-apertures are tested before apertures; both branches build the same
                        // cutout indicator.
                        if(right.Parent is HalfAperture || left.Parent is HalfAperture) {
                            // Each pair is met twice, as (A,B) and then (B,A); the either-order
                            // check keeps only the first, so one indicator is created and the
                            // faces are invalidated once for it.
                            if(!ContainsIndicator(cutoutIndicators, left, right)) {
                                cutoutIndicators.Add(new SurfaceCutoutIndicator(left, right, overlapState));
                                updatesManager.InvalidateObject(left);
                                updatesManager.InvalidateObject(right);
                            }
                        }
                        else if(right.Parent is Aperture || left.Parent is Aperture) {
                            if(!ContainsIndicator(cutoutIndicators, left, right)) {
                                cutoutIndicators.Add(new SurfaceCutoutIndicator(left, right, overlapState));
                                updatesManager.InvalidateObject(left);
                                updatesManager.InvalidateObject(right);
                            }
                        }
                        else if(!ContainsIndicator(overlapIndicators, left, right)) {
                            overlapIndicators.Add(new SurfaceOverlapIndicator(left, right, overlapState));
                            updatesManager.InvalidateObject(left);
                            updatesManager.InvalidateObject(right);
                        }
                    }
                }
            }
        }

        // Cutout indicators are appended before overlap indicators.
        room.Indicators.AddRange(cutoutIndicators.Cast<IIndicator>());
        room.Indicators.AddRange(overlapIndicators.Cast<IIndicator>());
    }

    /// <summary>
    /// For each joinable face, grows a region of same-facing coplanar faces from other
    /// constructions whose reprojected areas fit against the accumulated area, and gives every face
    /// in it a join indicator carrying a shared SurfaceGroupIdentifier. Faces with CanJoin false
    /// are neither seeds nor members.
    /// </summary>
    private void UpdateSurfaceJoinIndicators(Room room, IUpdatesManager updatesManager) {
        List<SurfaceJoinIndicator> joinIndicators = new List<SurfaceJoinIndicator>();
        // Join groups
        Dictionary<ConstructionFace, SurfaceGroupIdentifier> groupByFace = new Dictionary<ConstructionFace, SurfaceGroupIdentifier>();

        ConstructionFace[] faces = room.GetAllConstructions().GetAllFaces();

        foreach(ConstructionFace left in faces) {
            if(!left.CanJoin) {
                continue;
            }
            // Cloned so that growing the working area leaves the face's own Area unchanged.
            Area area = left.Area.Clone();
            List<ConstructionFace> joinedFaces = new List<ConstructionFace>();
            // After each join the scan restarts, because a face rejected earlier may fit against
            // the enlarged area. The loop ends once a full scan over the not-yet-joined faces adds
            // nothing, which must happen since every pass that continues adds one face to
            // joinedFaces.
            bool additionApplied = true;
            while(additionApplied) {
                additionApplied = false;
                foreach(ConstructionFace right in faces.Except(joinedFaces)) {
                    if(ReferenceEquals(left, right)) {
                        continue;
                    }
                    if(ReferenceEquals(left.Parent, right.Parent)) {
                        continue;
                    }
                    if(!right.CanJoin) {
                        continue;
                    }

                    Float3 normalToAdd = right.CoordinateSpace.Normal; // Needed to avoid another ambiguity
                    // Unlike the overlap pass, normals must match within the epsilon, so joined
                    // faces face the same way.
                    if(normalToAdd.EpsilonEquals(left.CoordinateSpace.Normal, Settings.AdjointIndicatorEpsilon)) {
                        float distance = left.CoordinateSpace.ToGlobalSpace(left.CoordinateSpace.Project(right.CoordinateSpace.Origin)).ToNativeUnits().DistanceTo(right.CoordinateSpace.OriginNative);
                        if(MathHelper.EpsilonEquals(distance, 0, Settings.AdjointIndicatorEpsilon)) {
                            // Right's area is expressed in left's coordinate space so both shapes
                            // are compared and merged in one 2D frame.
                            Area reprojectedA = AreaTools.ReprojectAreaOnTarget(right.Area, right.CoordinateSpace, left.CoordinateSpace);
                            // Tested against the accumulated area, so a face touching only a
                            // previously joined neighbour still qualifies.
                            if(ShapeComparator.IsAjusted(area, reprojectedA)) {
                                joinedFaces.Add(right);
                                area.Add(reprojectedA); // Important to use previous area
                                // A face already grouped passes its group on: left's first, then
                                // right's, else a new group. For example, if B was put in group G
                                // earlier, seeding from A and joining B places A in G too.
                                SurfaceGroupIdentifier groupNumber;
                                if(groupByFace.ContainsKey(left)) {
                                    groupNumber = groupByFace[left];
                                }
                                else if(groupByFace.ContainsKey(right)) {
                                    groupNumber = groupByFace[right];
                                }
                                else {
                                    groupNumber = new SurfaceGroupIdentifier();
                                }
                                // Skips a face that already has an indicator for this group, so
                                // meeting it again from another seed adds no duplicate.
                                if(!ContainsIndicator(joinIndicators, left, groupNumber)) {
                                    joinIndicators.Add(new SurfaceJoinIndicator(left, groupNumber));
                                    updatesManager.InvalidateObject(left);
                                }
                                if(!ContainsIndicator(joinIndicators, right, groupNumber)) {
                                    joinIndicators.Add(new SurfaceJoinIndicator(right, groupNumber));
                                    updatesManager.InvalidateObject(right);
                                }
                                // A face keeps the first group it was mapped to; later joins do
                                // not overwrite it.
                                if(!groupByFace.ContainsKey(left)) {
                                    groupByFace.Add(left, groupNumber);
                                }
                                if(!groupByFace.ContainsKey(right)) {
                                    groupByFace.Add(right, groupNumber);
                                }
                                additionApplied = true;
                                // Leaves the enumeration so it restarts over the faces minus the
                                // one just joined.
                                break;
                            }
                        }
                    }
                }
            }
        }

        // Join indicators are appended last, after proximity, cutout and overlap ones.
        room.Indicators.AddRange(joinIndicators.Cast<IIndicator>());
    }

    /// <summary>
    /// Reports whether an indicator already links the two objects by reference, in either order;
    /// the join pass passes a group identifier as object2.
    /// </summary>
    private bool ContainsIndicator<T>(List<T> indicators, object object1, object object2) where T : IIndicator {
        foreach(T indicator in indicators) {
            if((ReferenceEquals(indicator.Object1, object1) && ReferenceEquals(indicator.Object2, object2))
                || (ReferenceEquals(indicator.Object2, object1) && ReferenceEquals(indicator.Object1, object2))) {
                return true;
            }
        }
        return false;
    }
}
}
