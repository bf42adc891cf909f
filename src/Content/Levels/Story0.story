{
  "Objects": [
    {
      "Name": "--1083424316",
      "ID": "fe762055-b214-4d99-9229-7948d0a109d6",
      "TemplateName": "--1083424316",
      "Category": "Zone",
      "Components": [
        {
          "$type": "Yargis.Components.WorldComponent, Yargis",
          "World": {
            "location": {
              "X": -2000.0,
              "Y": -1500.0
            }
          }
        },
        {
          "$type": "Yargis.Components.EditorOverlayComponent, Yargis",
          "Color": {
            "PackedValue": 4287688336
          }
        },
        {
          "$type": "Yargis.Components.RectangleCollisionComponent, Yargis",
          "Width": 600.0,
          "Height": 600.0,
          "PerformCollisions": false,
          "PerformCulling": false
        },
        {
          "$type": "Yargis.Components.PlayerSpawnComponent, Yargis"
        },
        {
          "$type": "Yargis.Components.ImmovableComponent, Yargis"
        }
      ]
    },
    {
      "Name": "--1083424316",
      "ID": "4ca01622-d2d2-40b1-8652-b8e4218610cd",
      "TemplateName": "--1083424316",
      "Category": "Zone",
      "Components": [
        {
          "$type": "Yargis.Components.WorldComponent, Yargis",
          "World": {
            "location": {
              "X": 2000.0,
              "Y": 1500.0
            }
          }
        },
        {
          "$type": "Yargis.Components.EditorOverlayComponent, Yargis",
          "Color": {
            "PackedValue": 4287688336
          }
        },
        {
          "$type": "Yargis.Components.RectangleCollisionComponent, Yargis",
          "Width": 600.0,
          "Height": 600.0,
          "PerformCollisions": false,
          "PerformCulling": false
        },
        {
          "$type": "Yargis.Components.PlayerSpawnComponent, Yargis",
          "Team": 2
        },
        {
          "$type": "Yargis.Components.ImmovableComponent, Yargis"
        }
      ]
    },
    {
      "Name": "--1083424316",
      "ID": "83f01c8d-2b84-4e68-8c96-3e416b8a4961",
      "TemplateName": "--1083424316",
      "Category": "Zone",
      "Components": [
        {
          "$type": "Yargis.Components.WorldComponent, Yargis",
          "World": {
            "location": {
              "X": 2000.0,
              "Y": -1500.0
            }
          }
        },
        {
          "$type": "Yargis.Components.EditorOverlayComponent, Yargis",
          "Color": {
            "PackedValue": 4287688336
          }
        },
        {
          "$type": "Yargis.Components.RectangleCollisionComponent, Yargis",
          "Width": 600.0,
          "Height": 600.0,
          "PerformCollisions": false,
          "PerformCulling": false
        },
        {
          "$type": "Yargis.Components.PlayerSpawnComponent, Yargis",
          "Team": 3
        },
        {
          "$type": "Yargis.Components.ImmovableComponent, Yargis"
        }
      ]
    },
    {
      "Name": "--1083424316",
      "ID": "5bcb833a-f054-4fa4-9b0f-7ba61a2a409b",
      "TemplateName": "--1083424316",
      "Category": "Zone",
      "Components": [
        {
          "$type": "Yargis.Components.WorldComponent, Yargis",
          "World": {
            "location": {
              "X": -2000.0,
              "Y": 1500.0
            }
          }
        },
        {
          "$type": "Yargis.Components.EditorOverlayComponent, Yargis",
          "Color": {
            "PackedValue": 4287688336
          }
        },
        {
          "$type": "Yargis.Components.RectangleCollisionComponent, Yargis",
          "Width": 600.0,
          "Height": 600.0,
          "PerformCollisions": false,
          "PerformCulling": false
        },
        {
          "$type": "Yargis.Components.PlayerSpawnComponent, Yargis",
          "Team": 4,
          "CatchAllZone": true
        },
        {
          "$type": "Yargis.Components.ImmovableComponent, Yargis"
        }
      ]
    }
  ],
  "OnUpdate": {
    "Code": "local campaign = Global.ActivePlayer.CampaignData\nlocal n = 0\nwhile campaign:IsLevelComplete(n) and SinglePlayer.SinglePlayerLevelExists(n + 1) do n = n + 1 end\nif n > 0 then LuaGamePlay.SwitchSPLevel(n) end"
  },
  "Rules": {
    "ScorePerRound": 10,
    "TimeLimit": "00:00:05"
  },
  "TeamWinsOnTimeEnd": 1,
  "StoryMode": true,
  "SinglePlayer": true
}