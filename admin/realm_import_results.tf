<html>
<head>
<title>fenvozo administration - Import results</title>
<style>
body { font-family: sans-serif; margin: 1em 2em; }
h1 { font-size: 1.4em; }
.error { color: #b00; margin: .5em 0; }
.toolbar input { margin: 1px; }
table.fields td { padding: 2px 6px; vertical-align: top; }
</style>
</head>
<body>
<h1>Import results</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="realm_import_results">
<div class="error">%error_message%</div>
<p>%message%</p>
<p>
<input type="submit" name="action" value="OK">
</p>
</form>
</body>
</html>
