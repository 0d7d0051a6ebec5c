<html>
<head>
<title>fenvozo administration - Import results</title>
<link rel="stylesheet" href="/docs/admin.css">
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
