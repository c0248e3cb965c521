/*
 * Signature for one schema step, which takes a project JsonObject and returns the resulting
 * JsonObject.
 */
using System.Text.Json.Nodes;

namespace ZenriZo.Domain.Persistence;

public delegate JsonObject SchemaMigration(JsonObject project);
