{
  "Types": [],
  "Objects": [
    {
      "Name": "--1083417961",
      "Description": null,
      "ID": "c7ae30b2-b53f-49ad-86a5-600d8c677b75",
      "Team": 0,
      "TemplateName": "--1083417961",
      "TemplateVersion": "1.8.6.9",
      "Objects": [],
      "NetSync": 0,
      "NetSyncOnlyAtRest": false,
      "OwnerID": "00000000-0000-0000-0000-000000000000",
      "Category": "spaceBody",
      "type": "wall",
      "status": 0,
      "Components": [
        {
          "$type": "Yargis.Components.ImmovableComponent, Yargis",
          "UseSummaryMax": true,
          "AddCustomToSummary": true,
          "CollideWithImmovable": false,
          "MaxSerialized": 0.0,
          "IgnoreAsProperty": false,
          "ShowAs": 0,
          "ChangeScript": null,
          "UseInterceptors": true,
          "UnModifiedValue": 0.0,
          "Name": "Speed",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.WorldComponent, Yargis",
          "UpdateDirectionToVelocity": false,
          "World": {
            "location": {
              "X": 0.0,
              "Y": -2500.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 6000.0,
              "Y": 50.0,
              "Z": 250.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Name": "Transform",
          "Enabled": true
        },
        {
          "$type": "Melnovia.Components.Primitive3D, Yargis",
          "Points": [
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            }
          ],
          "Indices": null,
          "PrimitiveType": 0,
          "Color": {
            "R": 0,
            "G": 0,
            "B": 139,
            "A": 255,
            "PackedValue": 4287299584
          },
          "Style": 0,
          "BuiltInName": 0,
          "Adjust": {
            "location": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1.0,
              "Y": 1.0,
              "Z": 1.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Visible": true,
          "DrawAsPart": false,
          "Alpha": 0.3,
          "SettingsCustom": {
            "Blend": 1,
            "Depth": 1,
            "Raster": 1
          },
          "Name": "--1083380484",
          "Enabled": true
        },
        {
          "$type": "Melnovia.Components.Primitive3D, Yargis",
          "Points": [
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            }
          ],
          "Indices": null,
          "PrimitiveType": 2,
          "Color": {
            "R": 0,
            "G": 255,
            "B": 255,
            "A": 255,
            "PackedValue": 4294967040
          },
          "Style": 0,
          "BuiltInName": 0,
          "Adjust": {
            "location": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1.0,
              "Y": 1.0,
              "Z": 1.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Visible": true,
          "DrawAsPart": false,
          "Alpha": 1.0,
          "SettingsCustom": {
            "Blend": 1,
            "Depth": 1,
            "Raster": 1
          },
          "Name": "--1083418252",
          "Enabled": true
        },
        {
          "$type": "Melnovia.Components.PrimitiveCollisionComponent, Yargis",
          "Source": {
            "Name": "--1083380484"
          },
          "Filter": {
            "Criteria": [
              {
                "$type": "Yargis.PropertyEqualCriteria`1[[Yargis.Entity, Yargis]], Yargis",
                "EqualityCheck": "planet",
                "PropertyName": "--1083377859",
                "ObjectPropertyName": null,
                "UseObject": false,
                "Exclusion": true
              },
              {
                "$type": "Yargis.PropertyEqualCriteria`1[[Yargis.Entity, Yargis]], Yargis",
                "EqualityCheck": "wall",
                "PropertyName": "--1083377859",
                "ObjectPropertyName": null,
                "UseObject": false,
                "Exclusion": true
              }
            ]
          },
          "IgnoreWhenReprocessing": false,
          "PerformCollisions": true,
          "PerformCulling": true,
          "Name": "Sphere Collision",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.ForceComponent, Yargis",
          "IgnoreWhenReprocessing": false,
          "Effect": {
            "Code": ""
          },
          "Type": 3,
          "Prevent3D": true,
          "Direction": {
            "X": 0.0,
            "Y": 0.0,
            "Z": 0.0
          },
          "Power": 0.0,
          "ReflectForce": 0.8,
          "AwayHardForce": 0.9,
          "CanWalk": false,
          "CollideFilter": null,
          "TargetCollidedOnly": true,
          "TargetFilter": {
            "Criteria": []
          },
          "Invokable": false,
          "OnUpdate": false,
          "IgnoreAsProperty": false,
          "ShowAs": 0,
          "ChangeScript": null,
          "UseInterceptors": true,
          "UnModifiedValue": {
            "X": 0.0,
            "Y": 0.0,
            "Z": 0.0
          },
          "Name": "Force",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.WallManager, Yargis",
          "P1": {
            "X": -3000.0,
            "Y": -2500.0,
            "Z": 0.0
          },
          "P2": {
            "X": 3000.0,
            "Y": -2500.0,
            "Z": 0.0
          },
          "Center": {
            "X": 0.0,
            "Y": -2500.0,
            "Z": 0.0
          },
          "Length": 6000.0,
          "Width": 50.0,
          "Depth": 250.0,
          "Name": "Collision - Wall Slide",
          "Enabled": true
        }
      ],
      "EnableZFighter": true
    },
    {
      "Name": "--1083417961",
      "Description": null,
      "ID": "39e41664-c8c9-46a5-83c6-fd74504fbef1",
      "Team": 0,
      "TemplateName": "--1083417961",
      "TemplateVersion": "1.8.6.9",
      "Objects": [],
      "NetSync": 0,
      "NetSyncOnlyAtRest": false,
      "OwnerID": "00000000-0000-0000-0000-000000000000",
      "Category": "spaceBody",
      "type": "wall",
      "status": 0,
      "Components": [
        {
          "$type": "Yargis.Components.ImmovableComponent, Yargis",
          "UseSummaryMax": true,
          "AddCustomToSummary": true,
          "CollideWithImmovable": false,
          "MaxSerialized": 0.0,
          "IgnoreAsProperty": false,
          "ShowAs": 0,
          "ChangeScript": null,
          "UseInterceptors": true,
          "UnModifiedValue": 0.0,
          "Name": "Speed",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.WorldComponent, Yargis",
          "UpdateDirectionToVelocity": false,
          "World": {
            "location": {
              "X": 0.0,
              "Y": 2500.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 6000.0,
              "Y": 50.0,
              "Z": 250.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Name": "Transform",
          "Enabled": true
        },
        {
          "$type": "Melnovia.Components.Primitive3D, Yargis",
          "Points": [
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            }
          ],
          "Indices": null,
          "PrimitiveType": 0,
          "Color": {
            "R": 0,
            "G": 0,
            "B": 139,
            "A": 255,
            "PackedValue": 4287299584
          },
          "Style": 0,
          "BuiltInName": 0,
          "Adjust": {
            "location": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1.0,
              "Y": 1.0,
              "Z": 1.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Visible": true,
          "DrawAsPart": false,
          "Alpha": 0.3,
          "SettingsCustom": {
            "Blend": 1,
            "Depth": 1,
            "Raster": 1
          },
          "Name": "--1083380484",
          "Enabled": true
        },
        {
          "$type": "Melnovia.Components.Primitive3D, Yargis",
          "Points": [
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            }
          ],
          "Indices": null,
          "PrimitiveType": 2,
          "Color": {
            "R": 0,
            "G": 255,
            "B": 255,
            "A": 255,
            "PackedValue": 4294967040
          },
          "Style": 0,
          "BuiltInName": 0,
          "Adjust": {
            "location": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1.0,
              "Y": 1.0,
              "Z": 1.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Visible": true,
          "DrawAsPart": false,
          "Alpha": 1.0,
          "SettingsCustom": {
            "Blend": 1,
            "Depth": 1,
            "Raster": 1
          },
          "Name": "--1083418252",
          "Enabled": true
        },
        {
          "$type": "Melnovia.Components.PrimitiveCollisionComponent, Yargis",
          "Source": {
            "Name": "--1083380484"
          },
          "Filter": {
            "Criteria": [
              {
                "$type": "Yargis.PropertyEqualCriteria`1[[Yargis.Entity, Yargis]], Yargis",
                "EqualityCheck": "planet",
                "PropertyName": "--1083377859",
                "ObjectPropertyName": null,
                "UseObject": false,
                "Exclusion": true
              },
              {
                "$type": "Yargis.PropertyEqualCriteria`1[[Yargis.Entity, Yargis]], Yargis",
                "EqualityCheck": "wall",
                "PropertyName": "--1083377859",
                "ObjectPropertyName": null,
                "UseObject": false,
                "Exclusion": true
              }
            ]
          },
          "IgnoreWhenReprocessing": false,
          "PerformCollisions": true,
          "PerformCulling": true,
          "Name": "Sphere Collision",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.ForceComponent, Yargis",
          "IgnoreWhenReprocessing": false,
          "Effect": {
            "Code": ""
          },
          "Type": 3,
          "Prevent3D": true,
          "Direction": {
            "X": 0.0,
            "Y": 0.0,
            "Z": 0.0
          },
          "Power": 0.0,
          "ReflectForce": 0.8,
          "AwayHardForce": 0.9,
          "CanWalk": false,
          "CollideFilter": null,
          "TargetCollidedOnly": true,
          "TargetFilter": {
            "Criteria": []
          },
          "Invokable": false,
          "OnUpdate": false,
          "IgnoreAsProperty": false,
          "ShowAs": 0,
          "ChangeScript": null,
          "UseInterceptors": true,
          "UnModifiedValue": {
            "X": 0.0,
            "Y": 0.0,
            "Z": 0.0
          },
          "Name": "Force",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.WallManager, Yargis",
          "P1": {
            "X": -3000.0,
            "Y": 2500.0,
            "Z": 0.0
          },
          "P2": {
            "X": 3000.0,
            "Y": 2500.0,
            "Z": 0.0
          },
          "Center": {
            "X": 0.0,
            "Y": 2500.0,
            "Z": 0.0
          },
          "Length": 6000.0,
          "Width": 50.0,
          "Depth": 250.0,
          "Name": "Collision - Wall Slide",
          "Enabled": true
        }
      ],
      "EnableZFighter": true
    },
    {
      "Name": "--1083417961",
      "Description": null,
      "ID": "19b76a2d-3c96-46f7-9707-af6c72bc0bcb",
      "Team": 0,
      "TemplateName": "--1083417961",
      "TemplateVersion": "1.8.6.9",
      "Objects": [],
      "NetSync": 0,
      "NetSyncOnlyAtRest": false,
      "OwnerID": "00000000-0000-0000-0000-000000000000",
      "Category": "spaceBody",
      "type": "wall",
      "status": 0,
      "Components": [
        {
          "$type": "Yargis.Components.ImmovableComponent, Yargis",
          "UseSummaryMax": true,
          "AddCustomToSummary": true,
          "CollideWithImmovable": false,
          "MaxSerialized": 0.0,
          "IgnoreAsProperty": false,
          "ShowAs": 0,
          "ChangeScript": null,
          "UseInterceptors": true,
          "UnModifiedValue": 0.0,
          "Name": "Speed",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.WorldComponent, Yargis",
          "UpdateDirectionToVelocity": false,
          "World": {
            "location": {
              "X": -3000.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.707106769,
              "W": 0.707106769
            },
            "scale": {
              "X": 5000.0,
              "Y": 50.0,
              "Z": 250.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Name": "Transform",
          "Enabled": true
        },
        {
          "$type": "Melnovia.Components.Primitive3D, Yargis",
          "Points": [
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            }
          ],
          "Indices": null,
          "PrimitiveType": 0,
          "Color": {
            "R": 0,
            "G": 0,
            "B": 139,
            "A": 255,
            "PackedValue": 4287299584
          },
          "Style": 0,
          "BuiltInName": 0,
          "Adjust": {
            "location": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1.0,
              "Y": 1.0,
              "Z": 1.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Visible": true,
          "DrawAsPart": false,
          "Alpha": 0.3,
          "SettingsCustom": {
            "Blend": 1,
            "Depth": 1,
            "Raster": 1
          },
          "Name": "--1083380484",
          "Enabled": true
        },
        {
          "$type": "Melnovia.Components.Primitive3D, Yargis",
          "Points": [
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            }
          ],
          "Indices": null,
          "PrimitiveType": 2,
          "Color": {
            "R": 0,
            "G": 255,
            "B": 255,
            "A": 255,
            "PackedValue": 4294967040
          },
          "Style": 0,
          "BuiltInName": 0,
          "Adjust": {
            "location": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1.0,
              "Y": 1.0,
              "Z": 1.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Visible": true,
          "DrawAsPart": false,
          "Alpha": 1.0,
          "SettingsCustom": {
            "Blend": 1,
            "Depth": 1,
            "Raster": 1
          },
          "Name": "--1083418252",
          "Enabled": true
        },
        {
          "$type": "Melnovia.Components.PrimitiveCollisionComponent, Yargis",
          "Source": {
            "Name": "--1083380484"
          },
          "Filter": {
            "Criteria": [
              {
                "$type": "Yargis.PropertyEqualCriteria`1[[Yargis.Entity, Yargis]], Yargis",
                "EqualityCheck": "planet",
                "PropertyName": "--1083377859",
                "ObjectPropertyName": null,
                "UseObject": false,
                "Exclusion": true
              },
              {
                "$type": "Yargis.PropertyEqualCriteria`1[[Yargis.Entity, Yargis]], Yargis",
                "EqualityCheck": "wall",
                "PropertyName": "--1083377859",
                "ObjectPropertyName": null,
                "UseObject": false,
                "Exclusion": true
              }
            ]
          },
          "IgnoreWhenReprocessing": false,
          "PerformCollisions": true,
          "PerformCulling": true,
          "Name": "Sphere Collision",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.ForceComponent, Yargis",
          "IgnoreWhenReprocessing": false,
          "Effect": {
            "Code": ""
          },
          "Type": 3,
          "Prevent3D": true,
          "Direction": {
            "X": 0.0,
            "Y": 0.0,
            "Z": 0.0
          },
          "Power": 0.0,
          "ReflectForce": 0.8,
          "AwayHardForce": 0.9,
          "CanWalk": false,
          "CollideFilter": null,
          "TargetCollidedOnly": true,
          "TargetFilter": {
            "Criteria": []
          },
          "Invokable": false,
          "OnUpdate": false,
          "IgnoreAsProperty": false,
          "ShowAs": 0,
          "ChangeScript": null,
          "UseInterceptors": true,
          "UnModifiedValue": {
            "X": 0.0,
            "Y": 0.0,
            "Z": 0.0
          },
          "Name": "Force",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.WallManager, Yargis",
          "P1": {
            "X": -3000.0,
            "Y": -2500.0,
            "Z": 0.0
          },
          "P2": {
            "X": -3000.0,
            "Y": 2500.0,
            "Z": 0.0
          },
          "Center": {
            "X": -3000.0,
            "Y": 0.0,
            "Z": 0.0
          },
          "Length": 5000.0,
          "Width": 50.0,
          "Depth": 250.0,
          "Name": "Collision - Wall Slide",
          "Enabled": true
        }
      ],
      "EnableZFighter": true
    },
    {
      "Name": "--1083417961",
      "Description": null,
      "ID": "742fa7e1-7303-46b3-a2e3-bb553e740a8c",
      "Team": 0,
      "TemplateName": "--1083417961",
      "TemplateVersion": "1.8.6.9",
      "Objects": [],
      "NetSync": 0,
      "NetSyncOnlyAtRest": false,
      "OwnerID": "00000000-0000-0000-0000-000000000000",
      "Category": "spaceBody",
      "type": "wall",
      "status": 0,
      "Components": [
        {
          "$type": "Yargis.Components.ImmovableComponent, Yargis",
          "UseSummaryMax": true,
          "AddCustomToSummary": true,
          "CollideWithImmovable": false,
          "MaxSerialized": 0.0,
          "IgnoreAsProperty": false,
          "ShowAs": 0,
          "ChangeScript": null,
          "UseInterceptors": true,
          "UnModifiedValue": 0.0,
          "Name": "Speed",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.WorldComponent, Yargis",
          "UpdateDirectionToVelocity": false,
          "World": {
            "location": {
              "X": 3000.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.707106769,
              "W": 0.707106769
            },
            "scale": {
              "X": 5000.0,
              "Y": 50.0,
              "Z": 250.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Name": "Transform",
          "Enabled": true
        },
        {
          "$type": "Melnovia.Components.Primitive3D, Yargis",
          "Points": [
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            }
          ],
          "Indices": null,
          "PrimitiveType": 0,
          "Color": {
            "R": 0,
            "G": 0,
            "B": 139,
            "A": 255,
            "PackedValue": 4287299584
          },
          "Style": 0,
          "BuiltInName": 0,
          "Adjust": {
            "location": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1.0,
              "Y": 1.0,
              "Z": 1.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Visible": true,
          "DrawAsPart": false,
          "Alpha": 0.3,
          "SettingsCustom": {
            "Blend": 1,
            "Depth": 1,
            "Raster": 1
          },
          "Name": "--1083380484",
          "Enabled": true
        },
        {
          "$type": "Melnovia.Components.Primitive3D, Yargis",
          "Points": [
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            }
          ],
          "Indices": null,
          "PrimitiveType": 2,
          "Color": {
            "R": 0,
            "G": 255,
            "B": 255,
            "A": 255,
            "PackedValue": 4294967040
          },
          "Style": 0,
          "BuiltInName": 0,
          "Adjust": {
            "location": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1.0,
              "Y": 1.0,
              "Z": 1.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Visible": true,
          "DrawAsPart": false,
          "Alpha": 1.0,
          "SettingsCustom": {
            "Blend": 1,
            "Depth": 1,
            "Raster": 1
          },
          "Name": "--1083418252",
          "Enabled": true
        },
        {
          "$type": "Melnovia.Components.PrimitiveCollisionComponent, Yargis",
          "Source": {
            "Name": "--1083380484"
          },
          "Filter": {
            "Criteria": [
              {
                "$type": "Yargis.PropertyEqualCriteria`1[[Yargis.Entity, Yargis]], Yargis",
                "EqualityCheck": "planet",
                "PropertyName": "--1083377859",
                "ObjectPropertyName": null,
                "UseObject": false,
                "Exclusion": true
              },
              {
                "$type": "Yargis.PropertyEqualCriteria`1[[Yargis.Entity, Yargis]], Yargis",
                "EqualityCheck": "wall",
                "PropertyName": "--1083377859",
                "ObjectPropertyName": null,
                "UseObject": false,
                "Exclusion": true
              }
            ]
          },
          "IgnoreWhenReprocessing": false,
          "PerformCollisions": true,
          "PerformCulling": true,
          "Name": "Sphere Collision",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.ForceComponent, Yargis",
          "IgnoreWhenReprocessing": false,
          "Effect": {
            "Code": ""
          },
          "Type": 3,
          "Prevent3D": true,
          "Direction": {
            "X": 0.0,
            "Y": 0.0,
            "Z": 0.0
          },
          "Power": 0.0,
          "ReflectForce": 0.8,
          "AwayHardForce": 0.9,
          "CanWalk": false,
          "CollideFilter": null,
          "TargetCollidedOnly": true,
          "TargetFilter": {
            "Criteria": []
          },
          "Invokable": false,
          "OnUpdate": false,
          "IgnoreAsProperty": false,
          "ShowAs": 0,
          "ChangeScript": null,
          "UseInterceptors": true,
          "UnModifiedValue": {
            "X": 0.0,
            "Y": 0.0,
            "Z": 0.0
          },
          "Name": "Force",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.WallManager, Yargis",
          "P1": {
            "X": 3000.0,
            "Y": -2500.0,
            "Z": 0.0
          },
          "P2": {
            "X": 3000.0,
            "Y": 2500.0,
            "Z": 0.0
          },
          "Center": {
            "X": 3000.0,
            "Y": 0.0,
            "Z": 0.0
          },
          "Length": 5000.0,
          "Width": 50.0,
          "Depth": 250.0,
          "Name": "Collision - Wall Slide",
          "Enabled": true
        }
      ],
      "EnableZFighter": true
    },
    {
      "Name": "--1083417961",
      "Description": null,
      "ID": "e78c9ed9-0f4e-4364-85d7-745fc3fed932",
      "Team": 0,
      "TemplateName": "--1083417961",
      "TemplateVersion": "1.8.6.9",
      "Objects": [],
      "NetSync": 0,
      "NetSyncOnlyAtRest": false,
      "OwnerID": "00000000-0000-0000-0000-000000000000",
      "Category": "spaceBody",
      "type": "wall",
      "status": 0,
      "Components": [
        {
          "$type": "Yargis.Components.ImmovableComponent, Yargis",
          "UseSummaryMax": true,
          "AddCustomToSummary": true,
          "CollideWithImmovable": false,
          "MaxSerialized": 0.0,
          "IgnoreAsProperty": false,
          "ShowAs": 0,
          "ChangeScript": null,
          "UseInterceptors": true,
          "UnModifiedValue": 0.0,
          "Name": "Speed",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.WorldComponent, Yargis",
          "UpdateDirectionToVelocity": false,
          "World": {
            "location": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1200.0,
              "Y": 50.0,
              "Z": 250.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Name": "Transform",
          "Enabled": true
        },
        {
          "$type": "Melnovia.Components.Primitive3D, Yargis",
          "Points": [
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            }
          ],
          "Indices": null,
          "PrimitiveType": 0,
          "Color": {
            "R": 0,
            "G": 0,
            "B": 139,
            "A": 255,
            "PackedValue": 4287299584
          },
          "Style": 0,
          "BuiltInName": 0,
          "Adjust": {
            "location": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1.0,
              "Y": 1.0,
              "Z": 1.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Visible": true,
          "DrawAsPart": false,
          "Alpha": 0.3,
          "SettingsCustom": {
            "Blend": 1,
            "Depth": 1,
            "Raster": 1
          },
          "Name": "--1083380484",
          "Enabled": true
        },
        {
          "$type": "Melnovia.Components.Primitive3D, Yargis",
          "Points": [
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            }
          ],
          "Indices": null,
          "PrimitiveType": 2,
          "Color": {
            "R": 0,
            "G": 255,
            "B": 255,
            "A": 255,
            "PackedValue": 4294967040
          },
          "Style": 0,
          "BuiltInName": 0,
          "Adjust": {
            "location": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1.0,
              "Y": 1.0,
              "Z": 1.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Visible": true,
          "DrawAsPart": false,
          "Alpha": 1.0,
          "SettingsCustom": {
            "Blend": 1,
            "Depth": 1,
            "Raster": 1
          },
          "Name": "--1083418252",
          "Enabled": true
        },
        {
          "$type": "Melnovia.Components.PrimitiveCollisionComponent, Yargis",
          "Source": {
            "Name": "--1083380484"
          },
          "Filter": {
            "Criteria": [
              {
                "$type": "Yargis.PropertyEqualCriteria`1[[Yargis.Entity, Yargis]], Yargis",
                "EqualityCheck": "planet",
                "PropertyName": "--1083377859",
                "ObjectPropertyName": null,
                "UseObject": false,
                "Exclusion": true
              },
              {
                "$type": "Yargis.PropertyEqualCriteria`1[[Yargis.Entity, Yargis]], Yargis",
                "EqualityCheck": "wall",
                "PropertyName": "--1083377859",
                "ObjectPropertyName": null,
                "UseObject": false,
                "Exclusion": true
              }
            ]
          },
          "IgnoreWhenReprocessing": false,
          "PerformCollisions": true,
          "PerformCulling": true,
          "Name": "Sphere Collision",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.ForceComponent, Yargis",
          "IgnoreWhenReprocessing": false,
          "Effect": {
            "Code": ""
          },
          "Type": 3,
          "Prevent3D": true,
          "Direction": {
            "X": 0.0,
            "Y": 0.0,
            "Z": 0.0
          },
          "Power": 0.0,
          "ReflectForce": 0.8,
          "AwayHardForce": 0.9,
          "CanWalk": false,
          "CollideFilter": null,
          "TargetCollidedOnly": true,
          "TargetFilter": {
            "Criteria": []
          },
          "Invokable": false,
          "OnUpdate": false,
          "IgnoreAsProperty": false,
          "ShowAs": 0,
          "ChangeScript": null,
          "UseInterceptors": true,
          "UnModifiedValue": {
            "X": 0.0,
            "Y": 0.0,
            "Z": 0.0
          },
          "Name": "Force",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.WallManager, Yargis",
          "P1": {
            "X": -600.0,
            "Y": 0.0,
            "Z": 0.0
          },
          "P2": {
            "X": 600.0,
            "Y": 0.0,
            "Z": 0.0
          },
          "Center": {
            "X": 0.0,
            "Y": 0.0,
            "Z": 0.0
          },
          "Length": 1200.0,
          "Width": 50.0,
          "Depth": 250.0,
          "Name": "Collision - Wall Slide",
          "Enabled": true
        }
      ],
      "EnableZFighter": true
    },
    {
      "Name": "--1083417961",
      "Description": null,
      "ID": "b46496d7-480a-4aa3-b157-fea9aafdc608",
      "Team": 0,
      "TemplateName": "--1083417961",
      "TemplateVersion": "1.8.6.9",
      "Objects": [],
      "NetSync": 0,
      "NetSyncOnlyAtRest": false,
      "OwnerID": "00000000-0000-0000-0000-000000000000",
      "Category": "spaceBody",
      "type": "wall",
      "status": 0,
      "Components": [
        {
          "$type": "Yargis.Components.ImmovableComponent, Yargis",
          "UseSummaryMax": true,
          "AddCustomToSummary": true,
          "CollideWithImmovable": false,
          "MaxSerialized": 0.0,
          "IgnoreAsProperty": false,
          "ShowAs": 0,
          "ChangeScript": null,
          "UseInterceptors": true,
          "UnModifiedValue": 0.0,
          "Name": "Speed",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.WorldComponent, Yargis",
          "UpdateDirectionToVelocity": false,
          "World": {
            "location": {
              "X": 0.0,
              "Y": -950.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.707106769,
              "W": 0.707106769
            },
            "scale": {
              "X": 500.0,
              "Y": 50.0,
              "Z": 250.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Name": "Transform",
          "Enabled": true
        },
        {
          "$type": "Melnovia.Components.Primitive3D, Yargis",
          "Points": [
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            }
          ],
          "Indices": null,
          "PrimitiveType": 0,
          "Color": {
            "R": 0,
            "G": 0,
            "B": 139,
            "A": 255,
            "PackedValue": 4287299584
          },
          "Style": 0,
          "BuiltInName": 0,
          "Adjust": {
            "location": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1.0,
              "Y": 1.0,
              "Z": 1.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Visible": true,
          "DrawAsPart": false,
          "Alpha": 0.3,
          "SettingsCustom": {
            "Blend": 1,
            "Depth": 1,
            "Raster": 1
          },
          "Name": "--1083380484",
          "Enabled": true
        },
        {
          "$type": "Melnovia.Components.Primitive3D, Yargis",
          "Points": [
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            }
          ],
          "Indices": null,
          "PrimitiveType": 2,
          "Color": {
            "R": 0,
            "G": 255,
            "B": 255,
            "A": 255,
            "PackedValue": 4294967040
          },
          "Style": 0,
          "BuiltInName": 0,
          "Adjust": {
            "location": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1.0,
              "Y": 1.0,
              "Z": 1.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Visible": true,
          "DrawAsPart": false,
          "Alpha": 1.0,
          "SettingsCustom": {
            "Blend": 1,
            "Depth": 1,
            "Raster": 1
          },
          "Name": "--1083418252",
          "Enabled": true
        },
        {
          "$type": "Melnovia.Components.PrimitiveCollisionComponent, Yargis",
          "Source": {
            "Name": "--1083380484"
          },
          "Filter": {
            "Criteria": [
              {
                "$type": "Yargis.PropertyEqualCriteria`1[[Yargis.Entity, Yargis]], Yargis",
                "EqualityCheck": "planet",
                "PropertyName": "--1083377859",
                "ObjectPropertyName": null,
                "UseObject": false,
                "Exclusion": true
              },
              {
                "$type": "Yargis.PropertyEqualCriteria`1[[Yargis.Entity, Yargis]], Yargis",
                "EqualityCheck": "wall",
                "PropertyName": "--1083377859",
                "ObjectPropertyName": null,
                "UseObject": false,
                "Exclusion": true
              }
            ]
          },
          "IgnoreWhenReprocessing": false,
          "PerformCollisions": true,
          "PerformCulling": true,
          "Name": "Sphere Collision",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.ForceComponent, Yargis",
          "IgnoreWhenReprocessing": false,
          "Effect": {
            "Code": ""
          },
          "Type": 3,
          "Prevent3D": true,
          "Direction": {
            "X": 0.0,
            "Y": 0.0,
            "Z": 0.0
          },
          "Power": 0.0,
          "ReflectForce": 0.8,
          "AwayHardForce": 0.9,
          "CanWalk": false,
          "CollideFilter": null,
          "TargetCollidedOnly": true,
          "TargetFilter": {
            "Criteria": []
          },
          "Invokable": false,
          "OnUpdate": false,
          "IgnoreAsProperty": false,
          "ShowAs": 0,
          "ChangeScript": null,
          "UseInterceptors": true,
          "UnModifiedValue": {
            "X": 0.0,
            "Y": 0.0,
            "Z": 0.0
          },
          "Name": "Force",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.WallManager, Yargis",
          "P1": {
            "X": 0.0,
            "Y": -1200.0,
            "Z": 0.0
          },
          "P2": {
            "X": 0.0,
            "Y": -700.0,
            "Z": 0.0
          },
          "Center": {
            "X": 0.0,
            "Y": -950.0,
            "Z": 0.0
          },
          "Length": 500.0,
          "Width": 50.0,
          "Depth": 250.0,
          "Name": "Collision - Wall Slide",
          "Enabled": true
        }
      ],
      "EnableZFighter": true
    },
    {
      "Name": "--1083417961",
      "Description": null,
      "ID": "1e254a3f-8e47-4bf8-a7a9-4166665c26c8",
      "Team": 0,
      "TemplateName": "--1083417961",
      "TemplateVersion": "1.8.6.9",
      "Objects": [],
      "NetSync": 0,
      "NetSyncOnlyAtRest": false,
      "OwnerID": "00000000-0000-0000-0000-000000000000",
      "Category": "spaceBody",
      "type": "wall",
      "status": 0,
      "Components": [
        {
          "$type": "Yargis.Components.ImmovableComponent, Yargis",
          "UseSummaryMax": true,
          "AddCustomToSummary": true,
          "CollideWithImmovable": false,
          "MaxSerialized": 0.0,
          "IgnoreAsProperty": false,
          "ShowAs": 0,
          "ChangeScript": null,
          "UseInterceptors": true,
          "UnModifiedValue": 0.0,
          "Name": "Speed",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.WorldComponent, Yargis",
          "UpdateDirectionToVelocity": false,
          "World": {
            "location": {
              "X": 0.0,
              "Y": 950.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.707106769,
              "W": 0.707106769
            },
            "scale": {
              "X": 500.0,
              "Y": 50.0,
              "Z": 250.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Name": "Transform",
          "Enabled": true
        },
        {
          "$type": "Melnovia.Components.Primitive3D, Yargis",
          "Points": [
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            }
          ],
          "Indices": null,
          "PrimitiveType": 0,
          "Color": {
            "R": 0,
            "G": 0,
            "B": 139,
            "A": 255,
            "PackedValue": 4287299584
          },
          "Style": 0,
          "BuiltInName": 0,
          "Adjust": {
            "location": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1.0,
              "Y": 1.0,
              "Z": 1.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Visible": true,
          "DrawAsPart": false,
          "Alpha": 0.3,
          "SettingsCustom": {
            "Blend": 1,
            "Depth": 1,
            "Raster": 1
          },
          "Name": "--1083380484",
          "Enabled": true
        },
        {
          "$type": "Melnovia.Components.Primitive3D, Yargis",
          "Points": [
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": 0.5,
              "Z": -0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": 0.5,
              "Y": -0.5,
              "Z": -0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": 0.5
            },
            {
              "X": -0.5,
              "Y": -0.5,
              "Z": -0.5
            }
          ],
          "Indices": null,
          "PrimitiveType": 2,
          "Color": {
            "R": 0,
            "G": 255,
            "B": 255,
            "A": 255,
            "PackedValue": 4294967040
          },
          "Style": 0,
          "BuiltInName": 0,
          "Adjust": {
            "location": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1.0,
              "Y": 1.0,
              "Z": 1.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Visible": true,
          "DrawAsPart": false,
          "Alpha": 1.0,
          "SettingsCustom": {
            "Blend": 1,
            "Depth": 1,
            "Raster": 1
          },
          "Name": "--1083418252",
          "Enabled": true
        },
        {
          "$type": "Melnovia.Components.PrimitiveCollisionComponent, Yargis",
          "Source": {
            "Name": "--1083380484"
          },
          "Filter": {
            "Criteria": [
              {
                "$type": "Yargis.PropertyEqualCriteria`1[[Yargis.Entity, Yargis]], Yargis",
                "EqualityCheck": "planet",
                "PropertyName": "--1083377859",
                "ObjectPropertyName": null,
                "UseObject": false,
                "Exclusion": true
              },
              {
                "$type": "Yargis.PropertyEqualCriteria`1[[Yargis.Entity, Yargis]], Yargis",
                "EqualityCheck": "wall",
                "PropertyName": "--1083377859",
                "ObjectPropertyName": null,
                "UseObject": false,
                "Exclusion": true
              }
            ]
          },
          "IgnoreWhenReprocessing": false,
          "PerformCollisions": true,
          "PerformCulling": true,
          "Name": "Sphere Collision",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.ForceComponent, Yargis",
          "IgnoreWhenReprocessing": false,
          "Effect": {
            "Code": ""
          },
          "Type": 3,
          "Prevent3D": true,
          "Direction": {
            "X": 0.0,
            "Y": 0.0,
            "Z": 0.0
          },
          "Power": 0.0,
          "ReflectForce": 0.8,
          "AwayHardForce": 0.9,
          "CanWalk": false,
          "CollideFilter": null,
          "TargetCollidedOnly": true,
          "TargetFilter": {
            "Criteria": []
          },
          "Invokable": false,
          "OnUpdate": false,
          "IgnoreAsProperty": false,
          "ShowAs": 0,
          "ChangeScript": null,
          "UseInterceptors": true,
          "UnModifiedValue": {
            "X": 0.0,
            "Y": 0.0,
            "Z": 0.0
          },
          "Name": "Force",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.WallManager, Yargis",
          "P1": {
            "X": 0.0,
            "Y": 700.0,
            "Z": 0.0
          },
          "P2": {
            "X": 0.0,
            "Y": 1200.0,
            "Z": 0.0
          },
          "Center": {
            "X": 0.0,
            "Y": 950.0,
            "Z": 0.0
          },
          "Length": 500.0,
          "Width": 50.0,
          "Depth": 250.0,
          "Name": "Collision - Wall Slide",
          "Enabled": true
        }
      ],
      "EnableZFighter": true
    },
    {
      "Name": "--1083424316",
      "Description": null,
      "ID": "fe762055-b214-4d99-9229-7948d0a109d6",
      "Team": 0,
      "TemplateName": "--1083424316",
      "TemplateVersion": "1.8.6.9",
      "Objects": [],
      "NetSync": 0,
      "NetSyncOnlyAtRest": false,
      "OwnerID": "00000000-0000-0000-0000-000000000000",
      "Category": "Zone",
      "type": "none",
      "status": 0,
      "Components": [
        {
          "$type": "Yargis.Components.WorldComponent, Yargis",
          "UpdateDirectionToVelocity": false,
          "World": {
            "location": {
              "X": -2000.0,
              "Y": -1500.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1.0,
              "Y": 1.0,
              "Z": 1.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Name": "Transform",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.EditorOverlayComponent, Yargis",
          "Color": {
            "R": 144,
            "G": 238,
            "B": 144,
            "A": 255,
            "PackedValue": 4287688336
          },
          "Adjust": {
            "location": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1.0,
              "Y": 1.0,
              "Z": 1.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Visible": true,
          "DrawAsPart": false,
          "Alpha": 1.0,
          "SettingsCustom": null,
          "Name": "Graphics - Editor Overlay",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.RectangleCollisionComponent, Yargis",
          "Width": 600.0,
          "Height": 600.0,
          "Filter": null,
          "IgnoreWhenReprocessing": false,
          "PerformCollisions": false,
          "PerformCulling": false,
          "Name": "Custom Collision Box",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.PlayerSpawnComponent, Yargis",
          "Team": 1,
          "CatchAllZone": false,
          "Facing": 0,
          "ShouldSpawnPlayer": {
            "Code": null
          },
          "Name": "Spawn Projectile",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.ImmovableComponent, Yargis",
          "UseSummaryMax": true,
          "AddCustomToSummary": true,
          "CollideWithImmovable": false,
          "MaxSerialized": 0.0,
          "IgnoreAsProperty": false,
          "ShowAs": 0,
          "ChangeScript": null,
          "UseInterceptors": true,
          "UnModifiedValue": 0.0,
          "Name": "Speed",
          "Enabled": true
        }
      ],
      "EnableZFighter": true
    },
    {
      "Name": "--1083424316",
      "Description": null,
      "ID": "4ca01622-d2d2-40b1-8652-b8e4218610cd",
      "Team": 0,
      "TemplateName": "--1083424316",
      "TemplateVersion": "1.8.6.9",
      "Objects": [],
      "NetSync": 0,
      "NetSyncOnlyAtRest": false,
      "OwnerID": "00000000-0000-0000-0000-000000000000",
      "Category": "Zone",
      "type": "none",
      "status": 0,
      "Components": [
        {
          "$type": "Yargis.Components.WorldComponent, Yargis",
          "UpdateDirectionToVelocity": false,
          "World": {
            "location": {
              "X": 2000.0,
              "Y": 1500.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1.0,
              "Y": 1.0,
              "Z": 1.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Name": "Transform",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.EditorOverlayComponent, Yargis",
          "Color": {
            "R": 144,
            "G": 238,
            "B": 144,
            "A": 255,
            "PackedValue": 4287688336
          },
          "Adjust": {
            "location": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1.0,
              "Y": 1.0,
              "Z": 1.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Visible": true,
          "DrawAsPart": false,
          "Alpha": 1.0,
          "SettingsCustom": null,
          "Name": "Graphics - Editor Overlay",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.RectangleCollisionComponent, Yargis",
          "Width": 600.0,
          "Height": 600.0,
          "Filter": null,
          "IgnoreWhenReprocessing": false,
          "PerformCollisions": false,
          "PerformCulling": false,
          "Name": "Custom Collision Box",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.PlayerSpawnComponent, Yargis",
          "Team": 2,
          "CatchAllZone": false,
          "Facing": 0,
          "ShouldSpawnPlayer": {
            "Code": null
          },
          "Name": "Spawn Projectile",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.ImmovableComponent, Yargis",
          "UseSummaryMax": true,
          "AddCustomToSummary": true,
          "CollideWithImmovable": false,
          "MaxSerialized": 0.0,
          "IgnoreAsProperty": false,
          "ShowAs": 0,
          "ChangeScript": null,
          "UseInterceptors": true,
          "UnModifiedValue": 0.0,
          "Name": "Speed",
          "Enabled": true
        }
      ],
      "EnableZFighter": true
    },
    {
      "Name": "--1083424316",
      "Description": null,
      "ID": "83f01c8d-2b84-4e68-8c96-3e416b8a4961",
      "Team": 0,
      "TemplateName": "--1083424316",
      "TemplateVersion": "1.8.6.9",
      "Objects": [],
      "NetSync": 0,
      "NetSyncOnlyAtRest": false,
      "OwnerID": "00000000-0000-0000-0000-000000000000",
      "Category": "Zone",
      "type": "none",
      "status": 0,
      "Components": [
        {
          "$type": "Yargis.Components.WorldComponent, Yargis",
          "UpdateDirectionToVelocity": false,
          "World": {
            "location": {
              "X": 2000.0,
              "Y": -1500.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1.0,
              "Y": 1.0,
              "Z": 1.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Name": "Transform",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.EditorOverlayComponent, Yargis",
          "Color": {
            "R": 144,
            "G": 238,
            "B": 144,
            "A": 255,
            "PackedValue": 4287688336
          },
          "Adjust": {
            "location": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1.0,
              "Y": 1.0,
              "Z": 1.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Visible": true,
          "DrawAsPart": false,
          "Alpha": 1.0,
          "SettingsCustom": null,
          "Name": "Graphics - Editor Overlay",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.RectangleCollisionComponent, Yargis",
          "Width": 600.0,
          "Height": 600.0,
          "Filter": null,
          "IgnoreWhenReprocessing": false,
          "PerformCollisions": false,
          "PerformCulling": false,
          "Name": "Custom Collision Box",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.PlayerSpawnComponent, Yargis",
          "Team": 3,
          "CatchAllZone": false,
          "Facing": 0,
          "ShouldSpawnPlayer": {
            "Code": null
          },
          "Name": "Spawn Projectile",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.ImmovableComponent, Yargis",
          "UseSummaryMax": true,
          "AddCustomToSummary": true,
          "CollideWithImmovable": false,
          "MaxSerialized": 0.0,
          "IgnoreAsProperty": false,
          "ShowAs": 0,
          "ChangeScript": null,
          "UseInterceptors": true,
          "UnModifiedValue": 0.0,
          "Name": "Speed",
          "Enabled": true
        }
      ],
      "EnableZFighter": true
    },
    {
      "Name": "--1083424316",
      "Description": null,
      "ID": "5bcb833a-f054-4fa4-9b0f-7ba61a2a409b",
      "Team": 0,
      "TemplateName": "--1083424316",
      "TemplateVersion": "1.8.6.9",
      "Objects": [],
      "NetSync": 0,
      "NetSyncOnlyAtRest": false,
      "OwnerID": "00000000-0000-0000-0000-000000000000",
      "Category": "Zone",
      "type": "none",
      "status": 0,
      "Components": [
        {
          "$type": "Yargis.Components.WorldComponent, Yargis",
          "UpdateDirectionToVelocity": false,
          "World": {
            "location": {
              "X": -2000.0,
              "Y": 1500.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1.0,
              "Y": 1.0,
              "Z": 1.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Name": "Transform",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.EditorOverlayComponent, Yargis",
          "Color": {
            "R": 144,
            "G": 238,
            "B": 144,
            "A": 255,
            "PackedValue": 4287688336
          },
          "Adjust": {
            "location": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "orientation": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0,
              "W": 1.0
            },
            "scale": {
              "X": 1.0,
              "Y": 1.0,
              "Z": 1.0
            },
            "velocity": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            },
            "rotationSpeed": {
              "X": 0.0,
              "Y": 0.0,
              "Z": 0.0
            }
          },
          "Visible": true,
          "DrawAsPart": false,
          "Alpha": 1.0,
          "SettingsCustom": null,
          "Name": "Graphics - Editor Overlay",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.RectangleCollisionComponent, Yargis",
          "Width": 600.0,
          "Height": 600.0,
          "Filter": null,
          "IgnoreWhenReprocessing": false,
          "PerformCollisions": false,
          "PerformCulling": false,
          "Name": "Custom Collision Box",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.PlayerSpawnComponent, Yargis",
          "Team": 4,
          "CatchAllZone": true,
          "Facing": 0,
          "ShouldSpawnPlayer": {
            "Code": null
          },
          "Name": "Spawn Projectile",
          "Enabled": true
        },
        {
          "$type": "Yargis.Components.ImmovableComponent, Yargis",
          "UseSummaryMax": true,
          "AddCustomToSummary": true,
          "CollideWithImmovable": false,
          "MaxSerialized": 0.0,
          "IgnoreAsProperty": false,
          "ShowAs": 0,
          "ChangeScript": null,
          "UseInterceptors": true,
          "UnModifiedValue": 0.0,
          "Name": "Speed",
          "Enabled": true
        }
      ],
      "EnableZFighter": true
    }
  ],
  "Borders": {
    "right": 3000,
    "left": -3000,
    "top": 2500,
    "bottom": -2500
  },
  "PreScaledBorders": null,
  "OnEnter": {
    "Code": null
  },
  "OnLeave": {
    "Code": null
  },
  "OnKill": {
    "Code": null
  },
  "OnDeath": {
    "Code": null
  },
  "OnUpdate": {
    "Code": null
  },
  "OnTimeLimitExpired": {
    "Code": null
  },
  "OnPlayerSpawn": {
    "Code": null
  },
  "AllowFFTeamKillLogic": false,
  "AllowEveryoneKillLogic": false,
  "Preview": {
    "LevelPreviewData": null,
    "Version": 1,
    "AutoIncrementVersion": true,
    "LastModified": "0001-01-01T00:00:00",
    "Description": null,
    "AutoGenerateLevelPreview": true
  },
  "Rules": {
    "AbsoluteRounds": true,
    "RoundsPerGame": 1,
    "ScorePerRound": 10,
    "FriendlyFire": false,
    "TimeLimit": "00:00:10",
    "RoundTimeLimit": false,
    "DamageRatio": 1.0,
    "MassRatio": 1.0,
    "ScaleFactor": 1.0,
    "ForbidScaling": false,
    "ResetAfterRound": true
  },
  "MaximumNumberOfTeams": null,
  "TeamWinsOnTimeEnd": 1,
  "StoryMode": true,
  "SinglePlayer": true,
  "Objectives": [],
  "Briefing": null,
  "GridWidth": 100,
  "GridHeight": 100,
  "zoomFocusTemplates": [],
  "zoomFocusPlayerShips": true,
  "zoomOverride": null,
  "zoomPreventUserChange": false,
  "zoomMax": null,
  "zoomMin": 500,
  "zoomBufferFactor": 15,
  "zoomStartLocation": {
    "X": 0.0,
    "Y": 0.0,
    "Z": 2000.0
  }
}