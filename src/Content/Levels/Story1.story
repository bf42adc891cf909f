{
  "Types": [],
  "Objects": [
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